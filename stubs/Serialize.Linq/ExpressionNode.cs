// Stand-in for Serialize.Linq (not served): an expression tree as a DataContract, and the way back to an expression.
namespace Serialize.Linq.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Runtime.Serialization;

	/// <summary>
	/// Serialize.Linq makes ExpressionNode abstract, with a subclass per expression kind; this stub
	/// uses one concrete class for every kind.
	/// </summary>
	[DataContract]
	public class ExpressionNode
	{
		[DataMember]
		public ExpressionType NodeType { get; set; }

		/// <summary>Assembly-qualified name of the parameter's, constant's or tested type.</summary>
		[DataMember]
		public string Type { get; set; }

		/// <summary>Name of the parameter or of the accessed member.</summary>
		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public object Value { get; set; }

		/// <summary>Operands; for a lambda its body, then its parameters.</summary>
		[DataMember]
		public List<ExpressionNode> Children { get; set; } = new List<ExpressionNode>();

		public Expression ToExpression() => ToExpression(new Dictionary<string, ParameterExpression>());

		private Expression ToExpression(Dictionary<string, ParameterExpression> parameters)
		{
			var type = Type == null ? null : System.Type.GetType(Type, true);
			switch (NodeType)
			{
				case ExpressionType.Lambda:
					var lambdaParameters = Children.Skip(1).Select(c => (ParameterExpression)c.ToExpression(parameters)).ToArray();
					return Expression.Lambda(Children[0].ToExpression(parameters), lambdaParameters);
				case ExpressionType.Parameter:
					if (!parameters.TryGetValue(Name, out var parameter))
						parameters[Name] = parameter = Expression.Parameter(type, Name);
					return parameter;
				case ExpressionType.TypeIs:
					return Expression.TypeIs(Children[0].ToExpression(parameters), type);
				case ExpressionType.MemberAccess:
					return Expression.PropertyOrField(Children[0].ToExpression(parameters), Name);
				case ExpressionType.Constant:
					return Expression.Constant(Value, type);
				default:
					return Expression.MakeBinary(NodeType, Children[0].ToExpression(parameters), Children[1].ToExpression(parameters));
			}
		}
	}
}

namespace Serialize.Linq.Extensions
{
	using System;
	using System.Linq;
	using System.Linq.Expressions;
	using Serialize.Linq.Nodes;

	public static class ExpressionExtensions
	{
		private static readonly ExpressionType[] binaryTypes =
		{
			ExpressionType.AndAlso, ExpressionType.OrElse, ExpressionType.Equal, ExpressionType.NotEqual,
			ExpressionType.LessThan, ExpressionType.LessThanOrEqual, ExpressionType.GreaterThan, ExpressionType.GreaterThanOrEqual,
		};

		public static ExpressionNode ToExpressionNode(this Expression expression)
		{
			var node = new ExpressionNode { NodeType = expression.NodeType };
			switch (expression)
			{
				case LambdaExpression lambda:
					node.Children.Add(lambda.Body.ToExpressionNode());
					node.Children.AddRange(lambda.Parameters.Select(p => p.ToExpressionNode()));
					return node;
				case ParameterExpression parameter:
					node.Type = parameter.Type.AssemblyQualifiedName;
					node.Name = parameter.Name;
					return node;
				case TypeBinaryExpression typeBinary when typeBinary.NodeType == ExpressionType.TypeIs:
					node.Type = typeBinary.TypeOperand.AssemblyQualifiedName;
					node.Children.Add(typeBinary.Expression.ToExpressionNode());
					return node;
				// Only the eight logical and comparison kinds listed above are kept here.
				// Serialize.Linq also serializes arithmetic and other binary nodes.
				case BinaryExpression binary when binaryTypes.Contains(binary.NodeType):
					node.Children.Add(binary.Left.ToExpressionNode());
					node.Children.Add(binary.Right.ToExpressionNode());
					return node;
				case MemberExpression member when member.Expression == null || member.Expression is ConstantExpression:
					// a captured variable or a static member: sent as its value
					return Expression.Constant(Expression.Lambda(member).Compile().DynamicInvoke(), member.Type).ToExpressionNode();
				case MemberExpression member:
					node.Name = member.Member.Name;
					node.Children.Add(member.Expression.ToExpressionNode());
					return node;
				case ConstantExpression constant:
					node.Type = constant.Type.AssemblyQualifiedName;
					node.Value = constant.Value;
					return node;
				default:
					// Method calls, conversions, object creation and other kinds throw in this
					// stub, whereas Serialize.Linq has node types for them.
					throw new NotSupportedException($"Expression node {expression.NodeType} ({expression.GetType().Name}) is not supported.");
			}
		}
	}
}
