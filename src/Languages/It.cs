/*
 * Italian plural categories: only exactly 1 is ONE; every other number, 0 included, takes the base
 * rule.
 */
namespace Languages {
	public class It : Descriptor {
		public override string Name {
			get {
				return "it";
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
