/*
 * Maps GSUB lookup kinds to their integer codes, one through nine.
 */
namespace GSUB {

	public enum LookupType : int {
		Single = 1,
		Multiple = 2,
		Alternate = 3,
		Ligature = 4,
		Context = 5,
		ChainingContext = 6,
		ExtensionSubstitution = 7,
		ReverseChaining = 8,
		Reserved = 9
	}
}
