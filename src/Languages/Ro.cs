/*
 * For "ro", exactly 1 is ONE. Zero and numbers whose last two digits are 1–19, such as 112, are
 * FEW. Others, like 120, go to the Descriptor base.
 */
namespace Languages {
	public class Ro : Descriptor {
		public override string Name {
			get {
				return "ro";
			}
		}
		public override NumericCategory IdentifyNumericCategory ( long _Number ) {
			if ( _Number == 1 ) {
				//ONE			1
				return NumericCategory.ONE;
			} else if ( ( _Number == 0 || ( _Number != 1 && _Number % 100 >= 1 && _Number % 100 <= 19 ) ) ) {
				//FEW			0, hundreds 1–19
				return NumericCategory.FEW;
			}
			return base.IdentifyNumericCategory( _Number );
		}
	}
}
