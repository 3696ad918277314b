namespace MelveLin.GUI
{
    /// <summary>
    /// Which flags should be passed to the API call
    /// </summary>
    public enum MessageBoxCheckFlags : uint 
    {		
        /// <summary>
        /// The dialog is created with an Ok button
        /// </summary>
        MB_OK = 0x00000000,

        /// <summary>
        /// The dialog is created with an Ok and Cancel button
        /// </summary>
        MB_OKCANCEL	= 0x00000001,

        /// <summary>
        /// The dialog is created with an Yes and No button
        /// </summary>
        MB_YESNO = 0x00000004,	

        /// <summary>
        /// The dialog is created with the &quot;Error&quot; icon
        /// </summary>
        MB_ICONHAND	= 0x00000010,

        /// <summary>
        /// The dialog is created with the &quot;Questionmark&quot; icon
        /// </summary>
        MB_ICONQUESTION = 0x00000020,	

        /// <summary>
        /// The dialog is created with the &quot;Exclamation&quot; icon	
        /// </summary>
        MB_ICONEXCLAMATION = 0x00000030,
    		
        /// <summary>
        /// The dialog is created with the &quot;Information&quot; icon
        /// </summary>
        MB_ICONINFORMATION = 0x00000040
    }
}
