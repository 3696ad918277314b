namespace com.rennefen.mns.formatchecker.intf
{
	/// <summary>
	/// One finding of the format check: code, text and place in the file.
	/// </summary>
	public interface IMNSFormatError
	{
		string getErrorCode();
		string getErrorDesc();
		int getErrorLine();
		int getErrorCol();
	}
}
