/*
 * Czech plural categories: exactly 1 is ONE and 2 to 4 are FEW.
 */
namespace Languages {
	public class Cs : Descriptor {
		public override string Name {
			get {
				return "cs";
			}
		}
		public override NumericCategory IdentifyNumericCategory ( long _Number ) {
			if ( _Number == 1 ) {
				//ONE			1
				return NumericCategory.ONE;
			} else if ( _Number >= 2 && _Number <= 4 ) {
				//FEW			2...4
				return NumericCategory.FEW;
			}
			// Everything else, such as 0, 5 and up, or negatives, takes the base descriptor's
			// rule.
			return base.IdentifyNumericCategory( _Number );
		}
	}
}
