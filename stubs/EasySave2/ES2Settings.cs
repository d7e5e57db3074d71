// Stand-in for Easy Save 2's ES2Settings: where a writer or reader keeps its bytes (only in memory here).
public class ES2Settings
{
	public enum SaveLocation
	{
		ByteArray
	}

	public SaveLocation saveLocation;

	public ES2Settings()
	{
		saveLocation = SaveLocation.ByteArray;
	}
}
