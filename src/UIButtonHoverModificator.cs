/*
 * Describes how a button's normal and hover layers respond to a hover phase. Each preset picks a
 * UIHoverParameter for the normal and hover sprite, the normal and hover text, and optionally
 * size. Each preset also sets masks choosing which properties are driven and an order for drawing
 * the hover layer. GetPhaseForParameter turns the current phase into the factor for one parameter.
 * The setters are private, so presets are configured only through the object initializers inside
 * this class.
 */
using UnityEngine;

public class UIButtonHoverModificator {
	
	
	public UIHoverParameter NormalSpriteChangeParameter{ get; private set; }
	public UIHoverMask NormalHoverMask{ get; private set; }

	public UIHoverParameter HoverSpriteChangeParameter{ get; private set; }
	public UIHoverMask HoverHoverMask{ get; private set; }

	public UIHoverParameter NormalTextChangeParameter{ get; private set; }
	public UIHoverParameter HoverTextChangeParameter{ get; private set; }
	
	/// <summary>
	/// Of the presets below, only the two AndScale ones set this.
	/// </summary>
	public UIHoverParameter SizeChangeParameter{ get; private set; }

	public UIHoverOrder HoverOrder{ get; private set; }
	public bool HoverWithColor{ get; private set; }


    /// <summary>
    /// Maps a phase to a factor; with phase 0.6, PHASE gives 0.6 and ONE_MINUS_PHASE gives 0.4.
    /// PHASE_DOUBLE clamps 1.2 to 1, ONE_MINUS_PHASE_DOUBLE gives 0.8, HALF_PHASE 0.3 and
    /// ONE_MINUS_QUARTER_PHASE 0.85. Only the two DOUBLE cases are clamped, so the others follow
    /// inputs outside 0..1 unchecked. Values not listed give 0.
    /// </summary>
    public float GetPhaseForParameter(float _CurrentPhase, UIHoverParameter _Parameter) {
        switch (_Parameter) {
            case UIHoverParameter.ZERO:
                return 0f;
            case UIHoverParameter.ONE:
                return 1f;
            case UIHoverParameter.PHASE:
                return _CurrentPhase;
            case UIHoverParameter.ONE_MINUS_PHASE:
                return 1f - _CurrentPhase;
            case UIHoverParameter.PHASE_DOUBLE:
                return Mathf.Clamp01(_CurrentPhase*2f);
            case UIHoverParameter.ONE_MINUS_PHASE_DOUBLE:
                return Mathf.Clamp01((1f - _CurrentPhase)*2f);
            case UIHoverParameter.HALF_PHASE:
                return _CurrentPhase * 0.5f;
	        case UIHoverParameter.ONE_MINUS_HALF_PHASE:
                return 1f - _CurrentPhase * 0.5f;
	        case UIHoverParameter.QUARTER_PHASE:
                return _CurrentPhase * 0.25f;
	        case UIHoverParameter.ONE_MINUS_QUARTER_PHASE:
                return 1f - _CurrentPhase*0.25f;
			case UIHoverParameter.TEN_PERCENT_PHASE:
                return _CurrentPhase * 0.1f;
			case UIHoverParameter.ONE_MINUS_TEN_PERCENT_PHASE:
                return 1f - _CurrentPhase * 0.1f;
            default:
                return 0f;
        }
    }



    #region Common modifications

	
	
	/// <summary>
	/// The normal sprite stays at full strength while the hover sprite follows the phase, drawn
	/// below the label. The hover text factor stays 0.
	/// </summary>
	public static UIButtonHoverModificator AppearingEffect = new UIButtonHoverModificator {
        NormalSpriteChangeParameter = UIHoverParameter.ONE,
        HoverSpriteChangeParameter = UIHoverParameter.PHASE,

        NormalTextChangeParameter = UIHoverParameter.ONE,
        HoverTextChangeParameter = UIHoverParameter.ZERO,

        HoverOrder = UIHoverOrder.BELOW_LABEL,
		
        NormalHoverMask = UIHoverMask.Alpha,
        HoverHoverMask = UIHoverMask.Alpha
    };

    
	
	/// <summary>
	/// Same factors as AppearingEffect; only the order differs, placing the hover layer between
	/// content.
	/// </summary>
	public static UIButtonHoverModificator BelowTextAppearingEffect = new UIButtonHoverModificator {
        NormalSpriteChangeParameter = UIHoverParameter.ONE,
        HoverSpriteChangeParameter = UIHoverParameter.PHASE,

        NormalTextChangeParameter = UIHoverParameter.ONE,
        HoverTextChangeParameter = UIHoverParameter.ZERO,

        HoverOrder = UIHoverOrder.BETWEEN_CONTENT,
		
        NormalHoverMask = UIHoverMask.Alpha,
        HoverHoverMask = UIHoverMask.Alpha
    };

   

	
	/// <summary>
	/// Same factors again, with the hover layer drawn above the label.
	/// </summary>
	public static UIButtonHoverModificator GlowEffect = new UIButtonHoverModificator {
        NormalSpriteChangeParameter = UIHoverParameter.ONE,
        HoverSpriteChangeParameter = UIHoverParameter.PHASE,
		
        NormalTextChangeParameter = UIHoverParameter.ONE,
        HoverTextChangeParameter = UIHoverParameter.ZERO,

        HoverOrder = UIHoverOrder.ABOVE_LABEL,
				
        NormalHoverMask = UIHoverMask.Alpha,
        HoverHoverMask = UIHoverMask.Alpha
    };
	
	
	/// <summary>
	/// Cross-fades sprites at double speed. At phase 0.25 the normal sprite is 1 and the hover
	/// sprite 0.5. At 0.75 the normal sprite is 0.5 and the hover sprite 1. The texts cross-fade
	/// linearly.
	/// </summary>
	public static readonly UIButtonHoverModificator ReplaceEffect = new UIButtonHoverModificator {
        NormalSpriteChangeParameter = UIHoverParameter.ONE_MINUS_PHASE_DOUBLE,
        HoverSpriteChangeParameter = UIHoverParameter.PHASE_DOUBLE,

        NormalTextChangeParameter = UIHoverParameter.ONE_MINUS_PHASE,
        HoverTextChangeParameter = UIHoverParameter.PHASE,

        HoverOrder = UIHoverOrder.BELOW_LABEL,
		
        NormalHoverMask = UIHoverMask.Alpha,
        HoverHoverMask = UIHoverMask.Alpha
    };
	
	/// <summary>
	/// Linear cross-fade of both sprites and both texts, so at phase 0.5 every layer sits at 0.5.
	/// </summary>
	public static readonly UIButtonHoverModificator DarkeningEffect = new UIButtonHoverModificator {
        NormalSpriteChangeParameter = UIHoverParameter.ONE_MINUS_PHASE,
        HoverSpriteChangeParameter = UIHoverParameter.PHASE,
		
        NormalTextChangeParameter = UIHoverParameter.ONE_MINUS_PHASE,
        HoverTextChangeParameter = UIHoverParameter.PHASE,

        HoverOrder = UIHoverOrder.BELOW_LABEL,
		
        NormalHoverMask = UIHoverMask.Alpha,
        HoverHoverMask = UIHoverMask.Alpha
    };

    /// <summary>
    /// Like DarkeningEffect, but the normal sprite stays at 1 and the hover layer is drawn above
    /// the label.
    /// </summary>
    public static readonly UIButtonHoverModificator DarkeningEffectForHoverImage = new UIButtonHoverModificator {
        NormalSpriteChangeParameter = UIHoverParameter.ONE,
        HoverSpriteChangeParameter = UIHoverParameter.PHASE,

        NormalTextChangeParameter = UIHoverParameter.ONE_MINUS_PHASE,
        HoverTextChangeParameter = UIHoverParameter.PHASE,

        HoverOrder = UIHoverOrder.ABOVE_LABEL,

        NormalHoverMask = UIHoverMask.Alpha,
        HoverHoverMask = UIHoverMask.Alpha
    };
	
	/// <summary>
	/// Color only: the normal layer's factor falls from 1 at phase 0 to 0.5 at phase 1, and the
	/// hover layer's mask is None.
	/// </summary>
	public static readonly UIButtonHoverModificator DarkenColor = new UIButtonHoverModificator {
        NormalSpriteChangeParameter = UIHoverParameter.ONE_MINUS_HALF_PHASE,
        HoverSpriteChangeParameter = UIHoverParameter.ZERO,

        NormalTextChangeParameter = UIHoverParameter.ONE_MINUS_HALF_PHASE,
        HoverTextChangeParameter = UIHoverParameter.ONE,

        HoverOrder = UIHoverOrder.BELOW_LABEL,
		
        NormalHoverMask = UIHoverMask.Color,
        HoverHoverMask = UIHoverMask.None
    };
	
	/// <summary>
	/// Gentler than DarkenColor: the normal factor falls only to 0.75 at full phase.
	/// </summary>
	public static readonly UIButtonHoverModificator SoftDarkenColor = new UIButtonHoverModificator {
        NormalSpriteChangeParameter = UIHoverParameter.ONE_MINUS_QUARTER_PHASE,
        HoverSpriteChangeParameter = UIHoverParameter.ZERO,

        NormalTextChangeParameter = UIHoverParameter.ONE_MINUS_QUARTER_PHASE,
        HoverTextChangeParameter = UIHoverParameter.ONE,

        HoverOrder = UIHoverOrder.BELOW_LABEL,
		
        NormalHoverMask = UIHoverMask.Color,
        HoverHoverMask = UIHoverMask.None
    };

	
	/// <summary>
	/// Adds size to DarkenColor: with Size in the normal mask, the size factor falls to 0.9 at full
	/// phase.
	/// </summary>
	public static readonly UIButtonHoverModificator DarkenColorAndScale = new UIButtonHoverModificator {
        NormalSpriteChangeParameter = UIHoverParameter.ONE_MINUS_HALF_PHASE,
        HoverSpriteChangeParameter = UIHoverParameter.ZERO,

        NormalTextChangeParameter = UIHoverParameter.ONE_MINUS_HALF_PHASE,
        HoverTextChangeParameter = UIHoverParameter.ONE,
		
        SizeChangeParameter = UIHoverParameter.ONE_MINUS_TEN_PERCENT_PHASE,

        HoverOrder = UIHoverOrder.BELOW_LABEL,
		
		NormalHoverMask = UIHoverMask.Color | UIHoverMask.Size,
        HoverHoverMask = UIHoverMask.None
    };


	
	/// <summary>
	/// Same as DarkenColorAndScale except that color drops only to 0.75.
	/// </summary>
	public static readonly UIButtonHoverModificator SoftDarkenColorAndScale = new UIButtonHoverModificator {
        NormalSpriteChangeParameter = UIHoverParameter.ONE_MINUS_QUARTER_PHASE,
        HoverSpriteChangeParameter = UIHoverParameter.ZERO,

        NormalTextChangeParameter = UIHoverParameter.ONE_MINUS_QUARTER_PHASE,
        HoverTextChangeParameter = UIHoverParameter.ONE,
		
        SizeChangeParameter = UIHoverParameter.ONE_MINUS_TEN_PERCENT_PHASE,

        HoverOrder = UIHoverOrder.BELOW_LABEL,
		
		NormalHoverMask = UIHoverMask.Color | UIHoverMask.Size,
        HoverHoverMask = UIHoverMask.None
    };




    #endregion Common modifications
	
}
