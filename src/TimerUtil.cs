/// <summary>
/// Offers a named constructor plus start and end calls, all with empty bodies.
/// </summary>
public class TimerUtil
{
	public TimerUtil( string name )
	{

	}

	public void start()
	{
		
	}

	public void end()
	{
		
	}

}
