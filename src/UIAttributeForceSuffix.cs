/*
 * Attaches a UISuffix to a node. Apply leaves the material untouched, so the attribute only
 * carries the suffix given at construction.
 */
using UnityEngine;

[UIAttribute.Register]
public class UIAttributeForceSuffix : UIAttribute {
    public static int ID;


    public UIAttributeForceSuffix(UINode _Root) : base(_Root) {
    }

    public UIAttributeForceSuffix(UINode _Root, UISuffix _Suffix) : this(_Root) {
        Suffix = _Suffix;
    }

    public UISuffix Suffix { get; private set; }

    public override int TypeID { get { return ID; } }

    public override void Apply(UIMaterial _Material) {
    }


}
