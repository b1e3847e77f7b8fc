// The controller of the splash scene, shown while a stored user logs in again at the start.
public class SplashController : BaseController
{
}
