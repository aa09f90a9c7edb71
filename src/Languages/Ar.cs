/*
 * Arabic plural categories: exact 0, 1 and 2 each have their own, then the last two digits choose
 * FEW (3 to 10) or MANY (11 to 99).
 */
namespace Languages {
	public class Ar : Descriptor {
		public override string Name {
			get {
				return "ar";
			}
		}
		public override NumericCategory IdentifyNumericCategory ( long _Number ) {
			if ( _Number == 0 ) {
				//ZERO			0
				return NumericCategory.ZERO;
			} else if ( _Number == 1 ) {
				//ONE			1
				return NumericCategory.ONE;
			} else if ( _Number == 2 ) {
				//TWO			2
				return NumericCategory.TWO;
			} else if ( _Number % 100 >= 3 && _Number % 100 <= 10 ) {
				//FEW			3...10, 103...110, ...
				return NumericCategory.FEW;
			} else if ( _Number % 100 >= 11 && _Number % 100 <= 99 ) {
				//MANY			11...99, 111...199, ...
				return NumericCategory.MANY;
			}
			// Reached by 100, 101 and 102 (remainders 0 to 2) and by negatives, whose C# remainder
			// is never positive.
			return base.IdentifyNumericCategory( _Number );
		}
	}
}
