/// <summary>
/// Forwards a pointer-up action to whatever handlers are subscribed to its event.
/// </summary>
public class SplashScreen : BaseScreen
{
    public event System.Action OnPointerUp = () => {};

    public void PointerUpAction()
    {
        OnPointerUp();
    }
}
