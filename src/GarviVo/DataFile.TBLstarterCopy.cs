namespace GarviVo
{
	/// <summary>
	/// Has no fields and an empty constructor, so instances carry no data.
	/// </summary>
	public class DataFile
	{
		public DataFile()   // constructor
		{
		}

	}		// end of class
}		// end of namespace
