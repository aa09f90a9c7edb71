/*
 * Only names the descriptor "vi", and everything else is inherited from Descriptor.
 */
namespace Languages {
	public class Vi : Descriptor {
		public override string Name {
			get {
				return "vi";
			}
		}
	}
}
