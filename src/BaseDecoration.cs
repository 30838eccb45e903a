/*
 * Shows and hides a UI decoration through an Animator bool named "Shown", and switches input on
 * its required CanvasGroup to match. Show and Hide set that bool and pass the same value to
 * Interactable, so the CanvasGroup extension methods toggle interaction in one place. Awake caches
 * both components, but each setter fetches its component itself when it is still null, so the
 * setters also work when called before Awake.
 */
using Extensions.UnityEngine.UI;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( CanvasGroup ) )]
public class BaseDecoration : MonoBehaviour
{

    // ------------------------------------------------------------------------
    // MEMBERS:
    // ------------------------------------------------------------------------

    protected Animator animator;
    protected CanvasGroup canvasGroup;

    public bool Interactable
    {
        get { return this.canvasGroup.interactable; }

        set
        {
            if ( this.canvasGroup == null ) this.canvasGroup = GetComponent<CanvasGroup>();

            if ( value ) this.canvasGroup.EnableAllInteraction();
            else this.canvasGroup.DisableAllInteraction();
        }
    }

    protected bool Shown
    {
        get { return this.animator.GetBool( "Shown" ); }

        set
        {
            if ( this.animator == null ) this.animator = GetComponent<Animator>();

            this.animator.SetBool( "Shown", value );
            this.Interactable = value;
        }
    }

    // ------------------------------------------------------------------------
    // UNITY MESSAGES
    // ------------------------------------------------------------------------

    protected virtual void Awake()
    {
        this.animator = GetComponent<Animator>();
        this.canvasGroup = GetComponent<CanvasGroup>();
    }

    // ------------------------------------------------------------------------
    // METHODS
    // ------------------------------------------------------------------------
    
    public virtual bool VisibleInScreen( int screenIndex )
    {
        // Default answer for every screen index; subclasses override this to limit the screens
        // where the decoration appears.
        return true;
    }

    public void Hide()
    {
        this.Shown = false;
    }

    public void Show()
    {
        this.Shown = true;
    }

}
