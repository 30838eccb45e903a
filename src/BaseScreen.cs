/*
 * Animates a screen in and out through an Animator bool "Shown" and toggles CanvasGroup input with
 * it. Hide clears the bool, runs OnHide and deactivates the GameObject about two seconds later,
 * leaving time for the hide animation. Show cancels that pending deactivation, reactivates the
 * object and runs OnShow.
 */
using System.Collections;
using Extensions.UnityEngine.UI;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( CanvasGroup ) )]
public class BaseScreen : MonoBehaviour
{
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
            this.animator.SetBool( "Shown", value );
            this.canvasGroup.interactable = value;
            this.canvasGroup.blocksRaycasts = value;
        }
    }

    protected virtual void Awake()
    {
        this.animator = GetComponent<Animator>();
        this.canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Hide()
    {
        this.Shown = false;
        OnHide();

        StartCoroutine( StartAutoDisabling() );
    }

    public void Show()
    {
        // Cancels a deactivation still pending from a recent Hide, so a quick Hide then Show
        // leaves the screen active; any coroutine a subclass started on this component stops too.
        StopAllCoroutines();

        gameObject.SetActive( true );
        this.Shown = true;
        OnShow();
    }

    public virtual void OnHide()
    {
    }

    public virtual void OnShow()
    {
    }

    private IEnumerator StartAutoDisabling()
	{
        float time = 0f;

        // Adds up scaled frame time, so the wait stretches or stalls with Time.timeScale.
        while ( time < 2f )
        {
            time += Time.deltaTime;
            yield return null;
        }

		gameObject.SetActive( false );
	}
}
