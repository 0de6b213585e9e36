// Stands in for the EasyTouch asset: touch events raised by Player.PointerDown and Player.PointerUp.
public class Gesture
{
	public int fingerIndex;
}

public static class EasyTouch
{
	public delegate void TouchHandler(Gesture gesture);

	public static event TouchHandler On_TouchDown;
	public static event TouchHandler On_TouchUp;
	public static event TouchHandler On_UIElementTouchUp;

	internal enum TouchKind { Down, Up, UIElementUp }

	internal static void Raise(TouchKind kind)
	{
		var handler = kind == TouchKind.Down ? On_TouchDown : kind == TouchKind.Up ? On_TouchUp : On_UIElementTouchUp;
		try
		{
			// Every gesture carries finger index 0, whichever finger touched.
			handler?.Invoke(new Gesture());
		}
		catch (System.Exception e)
		{
			UnityEngine.Player.Report(e);
		}
	}
}
