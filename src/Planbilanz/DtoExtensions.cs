/*
 * Tests a person's functions: a fixed id in the list, the exact function, or one that IsA it,
 * satisfies.
 */
namespace Planbilanz
{
	using System.Linq;
	using Eco.BusinessObjects.Staff;
	using Eco.Shared;

	internal static class DtoExtensions
	{
		public static bool Satisfies(this LoginPersonDto person, Function function) => person.Functions.Contains(1u) || person.Functions.Select(f => new Function(f)).Any(f => f == function || f.IsA(function));
	}
}
