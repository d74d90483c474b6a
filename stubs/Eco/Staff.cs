// Stand-in for eCo's client library (TMG, not served): the logged-in person and the functions (rights) that it holds.
namespace Eco.BusinessObjects.Staff
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[DataContract]
	public class LoginPersonDto
	{
		[DataMember]
		public List<uint> Functions { get; set; } = new List<uint>();
	}
}

namespace Eco.Shared
{
	/// <summary>
	/// A function (right), known by its id. Its parent is id / 100; id 1 stands for all rights.
	/// </summary>
	public struct Function
	{
		public Function(uint id)
		{
			Id = id;
		}

		public uint Id { get; }

		/// <summary>True when <paramref name="function"/> is one of this function's ancestors.</summary>
		public bool IsA(Function function)
		{
			for (var parent = Id / 100; parent > 0; parent /= 100)
			{
				if (parent == function.Id)
					return true;
			}
			return false;
		}

		public static bool operator ==(Function left, Function right) => left.Id == right.Id;

		public static bool operator !=(Function left, Function right) => left.Id != right.Id;

		public override bool Equals(object obj) => obj is Function function && function == this;

		public override int GetHashCode() => (int)Id;
	}
}

namespace Eco.Shared.Functions.ControllingFunctions
{
	public static class FinanzcontrollingFunctions
	{
		// Both under the Finanzcontrolling function, id 2.
		public static readonly Function Plan = new Function(201);

		public static readonly Function Forecast = new Function(202);
	}
}
