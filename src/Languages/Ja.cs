namespace Languages {
	/// <summary>
	/// No plural forms: every number takes OTHER.
	/// </summary>
	public class Ja : Descriptor {
		public override string Name {
			get {
				return "ja";
			}
		}
	}
}
