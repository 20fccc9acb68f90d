/// <summary>
/// Pairs a room name with a display name; both are public fields set together by the constructor.
/// </summary>
public class CityRoomNames
{
	public string roomName = string.Empty;
	public string displayName = string.Empty;

	public CityRoomNames(string tmpRoomName, string tmpDisplayName)
	{
		this.roomName = tmpRoomName;
		this.displayName = tmpDisplayName;
	}
}
