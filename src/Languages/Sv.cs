/*
 * For "sv", only exactly 1 is ONE, and every other number is decided by the Descriptor base.
 */
namespace Languages {
	public class Sv : Descriptor {
		public override string Name {
			get {
				return "sv";
			}
		}
		public override NumericCategory IdentifyNumericCategory ( long _Number ) {
			if ( _Number == 1 ) {
				//ONE			1
				return NumericCategory.ONE;
			}
			return base.IdentifyNumericCategory( _Number );
		}
	}
}
