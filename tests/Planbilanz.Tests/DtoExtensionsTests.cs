/*
 * Checks LoginPersonDto.Satisfies against the Plan right, 201. Rights 1, 201 and its child 20105
 * satisfy it; the sibling 202 and the parent 2 do not.
 */
namespace Planbilanz.Tests
{
	using Eco.BusinessObjects.Staff;
	using Eco.Shared.Functions.ControllingFunctions;
	using Xunit;

	public class DtoExtensionsTests
	{
		[Theory]
		[InlineData(1u, true)]
		[InlineData(201u, true)]
		[InlineData(20105u, true)]
		[InlineData(202u, false)]
		[InlineData(2u, false)]
		public void SatisfiesThePlanFunction(uint function, bool expected)
		{
			var person = new LoginPersonDto { Functions = { function } };

			Assert.Equal(expected, person.Satisfies(FinanzcontrollingFunctions.Plan));
		}
	}
}
