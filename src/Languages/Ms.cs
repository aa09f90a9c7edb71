namespace Languages {
	/// <summary>
	/// No plural forms: every number takes OTHER.
	/// </summary>
	public class Ms : Descriptor {
		public override string Name {
			get {
				return "ms";
			}
		}
	}
}
