/*
 * Describes the supported languages as subclasses of one abstract class. GetAll builds one shared
 * array of instances the first time it is called. IsPresent scans that array by Name, ignoring
 * case. GetNativeToCode flattens every descriptor's native codes into a map from lowercase code to
 * Name. The map is cached for a single platform and rebuilt from scratch when another platform is
 * requested.
 */
namespace Languages {
    public abstract class Descriptor {
        public enum NumericCategory { ZERO,ONE,TWO,FEW,MANY,OTHER };
        public abstract string Name { get; }
        /// <summary>
        /// By default every number falls into OTHER, and subclasses may override this.
        /// </summary>
        public virtual NumericCategory IdentifyNumericCategory(long _Number) { return NumericCategory.OTHER; }
        public virtual string[] GetNative(UnityEngine.RuntimePlatform _Platform) { return new string[] { Name }; }
        public static System.Collections.Generic.Dictionary<string, string> GetNativeToCode(UnityEngine.RuntimePlatform _Platform) {
            if (m_NativeToCode == null || m_Platform != _Platform) {
                m_NativeToCode = new System.Collections.Generic.Dictionary<string, string>();
                m_Platform = _Platform;
                foreach (Descriptor l_Lang in GetAll()) {
                    foreach (string l_Code in l_Lang.GetNative(_Platform)) {
                        // Lowercased keys make codes that differ only in case collide, so the
                        // first descriptor in GetAll order keeps the entry and later ones only log
                        // an error.
                        if (!m_NativeToCode.ContainsKey(l_Code.ToLowerInvariant())) {
                            m_NativeToCode.Add(l_Code.ToLowerInvariant(), l_Lang.Name);
                        } else {
                            Print.LogError("Duplicate native code: "+l_Code);
                        }
                    }
                }
            }
            return m_NativeToCode;
        }
        public static bool IsPresent(string _Code) {
            foreach (Descriptor l_Lang in GetAll()) {
                if (l_Lang.Name.Equals(_Code, System.StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
        public static Descriptor[] GetAll() {
            if (m_AllDescriptors == null) {
                m_AllDescriptors = new Descriptor[] {
                    new Hi(), new Th(), new Ar(), new He(), new De(), new El(), new En(), new Es(), new Fr(), new It(),
                    new Ms(), new Nl(), new No(), new Pt(), new Ru(), new Sv(), new Tr(), new Vi(), new Cs(), new Da(),
                    new Ro(), new Hu(), new Id(), new PtBr(), new Ko(), new Ja(), new ZhChs(), new ZhCht()
                };
            }
            return m_AllDescriptors;
        }

        private static System.Collections.Generic.Dictionary<string, string> m_NativeToCode;
        private static UnityEngine.RuntimePlatform m_Platform;
        private static Descriptor[] m_AllDescriptors;
    }
}
