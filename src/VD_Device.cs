/// <summary>
/// Four device kinds; IPhone is 0 and so the default value.
/// </summary>
public enum VD_Device {
	IPhone,
	IPad,
	Android,
	AndroidTablet
}
