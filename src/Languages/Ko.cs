namespace Languages {
	/// <summary>
	/// No plural forms: every number takes OTHER.
	/// </summary>
	public class Ko : Descriptor {
		public override string Name {
			get {
				return "ko";
			}
		}
	}
}
