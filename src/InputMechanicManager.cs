/// <summary>
/// Lazily created singleton holding the control style, where One_Touch and Two_Touch alias A and B.
/// On first access it reads the active user's Controls setting: 1 gives style B and any other value
/// gives A. SetControlStyle changes only this in-memory value, not the stored setting.
/// </summary>
public class InputMechanicManager
{
	public enum ControlStyle { A, B, One_Touch = A, Two_Touch = B }

	private static InputMechanicManager instance;

	private ControlStyle m_controlStyle;

	public static InputMechanicManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new InputMechanicManager();
				instance.m_controlStyle = DatabaseManager.ActiveUser.Settings[(int)Options.eSettings.Controls] == 1 ? ControlStyle.B : ControlStyle.A;
			}
			return instance;
		}
	}

	public ControlStyle Style { get { return m_controlStyle; } }

	public bool IsControlA { get { return m_controlStyle == ControlStyle.A; } }

	public void SetControlStyle(ControlStyle controlStyle)
	{
		m_controlStyle = controlStyle;
	}
}
