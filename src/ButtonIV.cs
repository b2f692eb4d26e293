/*
 * Extends the standard UI Button so that, besides its own target graphic, up to four more graphics
 * follow the button's state. Each extra slot (2 to 5) has its own transition mode, color block,
 * normal sprite and sprite state. DoStateTransition applies every slot in turn after the base
 * class has handled the main graphic. Slots are independent, and a slot with no graphic is
 * skipped.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent( typeof(RectTransform) )]
public class ButtonIV : Button
{
    /// <summary>
    /// Slot 2 settings. The slot does nothing while its graphic is null, and only the ColorTint and
    /// SpriteSwap modes have an effect, so None or Animation leave the graphic as it is.
    /// </summary>
    public Transition transition2;
    public Graphic targetGraphic2;
    public ColorBlock colors2;
    /// <summary>
    /// Sprite shown for every state other than Pressed and Disabled; it is needed because the swap
    /// overwrites the Image's sprite and leaves no other record of the resting one.
    /// </summary>
    public Sprite normalSprite2;
    public SpriteState spriteState2;

    /// <summary>
    /// Slot 3, same rules as slot 2.
    /// </summary>
    public Transition transition3;
    public Graphic targetGraphic3;
    public ColorBlock colors3;
    public Sprite normalSprite3;
    public SpriteState spriteState3;

    /// <summary>
    /// Slot 4, same rules as slot 2.
    /// </summary>
    public Transition transition4;
    public Graphic targetGraphic4;
    public ColorBlock colors4;
    public Sprite normalSprite4;
    public SpriteState spriteState4;

    /// <summary>
    /// Slot 5, same rules as slot 2.
    /// </summary>
    public Transition transition5;
    public Graphic targetGraphic5;
    public ColorBlock colors5;
    public Sprite normalSprite5;
    public SpriteState spriteState5;

    /// <summary>
    /// Runs whenever the selection state changes. The extra slots tell apart only Pressed and
    /// Disabled; Normal, Highlighted and Selected all fall to the default branch, so hovering gives
    /// no visual change on these graphics. Colors are written at once with no fade, and the instant
    /// flag and the blocks' color multiplier and fade duration are not used.
    /// </summary>
    protected override void DoStateTransition( SelectionState state, bool instant )
    {
        // The base call first handles the main targetGraphic with the inherited transition
        // settings, so the extra slots never affect it.
        base.DoStateTransition( state, instant );

        // Slot 2 is skipped entirely when no graphic is assigned.
        if ( targetGraphic2 != null )
        {
            switch ( transition2 )
            {
                case Transition.ColorTint:
                    // Example: with colors2.pressedColor set to red, pressing turns the graphic
                    // red immediately, and moving to Highlighted then sets normalColor, not
                    // highlightedColor.
                    switch ( state )
                    {
                        case Selectable.SelectionState.Pressed:
                            targetGraphic2.color = colors2.pressedColor;
                            break;
                        case Selectable.SelectionState.Disabled:
                            targetGraphic2.color = colors2.disabledColor;
                            break;
                        default:
                            targetGraphic2.color = colors2.normalColor;
                            break;
                    }
                    break;
                case Transition.SpriteSwap:
                    // Sprite swap needs an Image; any other Graphic, such as a Text, leaves this
                    // slot unchanged in every state.
                    var img = targetGraphic2 as Image;
                    if ( img == null )
                    {
                        break;
                    }
                    switch ( state )
                    {
                        case Selectable.SelectionState.Pressed:
                            // A null sprite in the state leaves the current sprite in place
                            // instead of clearing it, so an unset pressed sprite keeps whatever
                            // was last shown.
                            if ( spriteState2.pressedSprite != null )
                                img.sprite = spriteState2.pressedSprite;
                            break;
                        case Selectable.SelectionState.Disabled:
                            if ( spriteState2.disabledSprite != null )
                                img.sprite = spriteState2.disabledSprite;
                            break;
                        default:
                            if ( normalSprite2 != null )
                                img.sprite = normalSprite2;
                            break;
                    }
                    break;
            }
        }

        // Slot 3 is handled exactly as slot 2, with its own fields.
        if ( targetGraphic3 != null )
        {
            switch ( transition3 )
            {
                case Transition.ColorTint:
                    switch ( state )
                    {
                        case Selectable.SelectionState.Pressed:
                            targetGraphic3.color = colors3.pressedColor;
                            break;
                        case Selectable.SelectionState.Disabled:
                            targetGraphic3.color = colors3.disabledColor;
                            break;
                        default:
                            targetGraphic3.color = colors3.normalColor;
                            break;
                    }
                    break;
                case Transition.SpriteSwap:
                    var img = targetGraphic3 as Image;
                    if ( img == null )
                    {
                        break;
                    }
                    switch ( state )
                    {
                        case Selectable.SelectionState.Pressed:
                            if ( spriteState3.pressedSprite != null )
                                img.sprite = spriteState3.pressedSprite;
                            break;
                        case Selectable.SelectionState.Disabled:
                            if ( spriteState3.disabledSprite != null )
                                img.sprite = spriteState3.disabledSprite;
                            break;
                        default:
                            if ( normalSprite3 != null )
                                img.sprite = normalSprite3;
                            break;
                    }
                    break;
            }
        }

        // Slot 4, same steps.
        if ( targetGraphic4 != null )
        {
            switch ( transition4 )
            {
                case Transition.ColorTint:
                    switch ( state )
                    {
                        case Selectable.SelectionState.Pressed:
                            targetGraphic4.color = colors4.pressedColor;
                            break;
                        case Selectable.SelectionState.Disabled:
                            targetGraphic4.color = colors4.disabledColor;
                            break;
                        default:
                            targetGraphic4.color = colors4.normalColor;
                            break;
                    }
                    break;
                case Transition.SpriteSwap:
                    var img = targetGraphic4 as Image;
                    if ( img == null )
                    {
                        break;
                    }
                    switch ( state )
                    {
                        case Selectable.SelectionState.Pressed:
                            if ( spriteState4.pressedSprite != null )
                                img.sprite = spriteState4.pressedSprite;
                            break;
                        case Selectable.SelectionState.Disabled:
                            if ( spriteState4.disabledSprite != null )
                                img.sprite = spriteState4.disabledSprite;
                            break;
                        default:
                            if ( normalSprite4 != null )
                                img.sprite = normalSprite4;
                            break;
                    }
                    break;
            }
        }

        // Slot 5, same steps. Slots run in order 2 to 5 but write to separate graphics, so the
        // order only matters if two slots share a graphic, and then the later slot wins.
        if ( targetGraphic5 != null )
        {
            switch ( transition5 )
            {
                case Transition.ColorTint:
                    switch ( state )
                    {
                        case Selectable.SelectionState.Pressed:
                            targetGraphic5.color = colors5.pressedColor;
                            break;
                        case Selectable.SelectionState.Disabled:
                            targetGraphic5.color = colors5.disabledColor;
                            break;
                        default:
                            targetGraphic5.color = colors5.normalColor;
                            break;
                    }
                    break;
                case Transition.SpriteSwap:
                    var img = targetGraphic5 as Image;
                    if ( img == null )
                    {
                        break;
                    }
                    switch ( state )
                    {
                        case Selectable.SelectionState.Pressed:
                            if ( spriteState5.pressedSprite != null )
                                img.sprite = spriteState5.pressedSprite;
                            break;
                        case Selectable.SelectionState.Disabled:
                            if ( spriteState5.disabledSprite != null )
                                img.sprite = spriteState5.disabledSprite;
                            break;
                        default:
                            if ( normalSprite5 != null )
                                img.sprite = normalSprite5;
                            break;
                    }
                    break;
            }
        }

    }
}
