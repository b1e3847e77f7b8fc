// Facebook sign-in is not rebuilt here (there is no Facebook SDK): it answers as for a person who is not signed in.
public class FBConnect
{
    private static readonly FBConnect instance = new FBConnect();

    public static FBConnect Instance
    {
        get
        {
            return instance;
        }
    }

    private FBConnect() { }

    public void LoginWithFB(string permissions)
    {
        PopupLayer.Instance.HideBusyCursor();
        Toast.Instance.ShowToast("Facebook login failed.", 2f, Toast.DisplayPosition.Bottom);
    }

    public void Logout()
    {
        // Nobody is signed in to Facebook
    }
}
