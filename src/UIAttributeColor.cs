/*
 * Gives a node a tint that multiplies down the node tree. The effective color is this node's value
 * times the effective color of the direct parent's color attribute, and that parent recurses the
 * same way. White is used where a node has no parent or the parent has no such attribute. Prepare
 * stores the result on the material as Fading, and Apply later writes it to the shader.
 */
using UnityEngine;

[UIAttribute.Register]
public class UIAttributeColor : UIAttribute {
    public static int ID;


    private readonly int m_MaterialColorID;

	private Color m_Value = Color.white;
    
    

    public UIAttributeColor(UINode _Root) : base(_Root) {
        m_MaterialColorID = Shader.PropertyToID("_Color");
    }

    public override int TypeID { get { return ID; } }

	public Color Value
	{
		get{ return this.m_Value; }
		set{ this.m_Value = value; }
	}

	public float Alpha
	{
		get{ return this.Value.a; }
		set
		{ 
			var color = this.Value;
			color.a = value;
            this.Value = color;
		}
	}

    #region UIAttribute

    public override void Prepare(UIMaterial _Material) {
        base.Prepare(_Material);

        var color = this.GetResultColor();

        if (_Material.Fading != color) {
            if (_Material.CanFallback) {
                // Any alpha that is not approximately 1 counts as downgraded. The shader reloads
                // only when that state flips: for example, alpha 0.5 after 1.0 reloads once and
                // then stays.
                var isDown = !Mathf.Approximately(color.a, 1f);
                if (isDown != _Material.Downgraded) {
                    _Material.ReloadShader(isDown);
                }

                _Material.Downgraded = isDown;
            }
        }

        _Material.Fading = color;
    }

    public override void Apply(UIMaterial _Material) {
        // Comparing Fading with Color makes SetColor run only when the prepared color differs from
        // the one last written.
        if (_Material.Fading != _Material.Color) {
            if (_Material.Fading != null)
                _Material.Material.SetColor(m_MaterialColorID, _Material.Fading.Value);
        }

        _Material.Color = _Material.Fading;
    }

    #endregion UIAttribute


    public Color GetResultColor()
	{
        return this.GetParentColor() * this.Value;
    }

    private Color GetParentColor() {
        if (Root.IsNotNULL() && Root.Parent.IsNotNULL()) {
            var colorAttribute = Root.Parent.GetAttribute(ID) as UIAttributeColor;
            if (colorAttribute != null && colorAttribute != this) {
                return colorAttribute.GetResultColor();
            }

            return Color.white;
        }

        return Color.white;
    }
            
    
}
