using System;
using Microsoft.Office.Interop.Word;
using MelveLin.GUI;

namespace MelveLin.util
{
    public class MSWordUtils
    {
        public static bool spellCheck(ref String text)
        {
            // Empty text returns false without starting Word. A null text throws here, outside the
            // try, so the caller gets the exception.
            if (text.Length == 0)
            {
                return false;
            }
            else
            {
                try
                {
                    //create the Word Application
                    Microsoft.Office.Interop.Word.Application oWordApp = new Microsoft.Office.Interop.Word.ApplicationClass();

                    //Don't display the Word App (background process)
                    oWordApp.Visible = false;

                    //set up the arguments all with references to missing
                    Object missing = System.Reflection.Missing.Value;
                    Object omissing = System.Reflection.Missing.Value;
                    Object oMissing = System.Reflection.Missing.Value;
                    // The fourth argument of Documents.Add is passed true.
                    Object oVisible = true;
                    Object opMissing = System.Reflection.Missing.Value;

                    //add a document to Word
                    Microsoft.Office.Interop.Word._Document oDoc = oWordApp.Documents.Add(ref missing, ref omissing, ref oMissing, ref oVisible);
                    //inset the text to check - into thefirst (only) word of the document
                    oDoc.Words.First.InsertBefore(text);

                    //Check spelling of the document
                    Microsoft.Office.Interop.Word.ProofreadingErrors eList = oDoc.SpellingErrors;
                    int spellingErrors = eList.Count;
                    // This shows Word's standard spelling dialog and blocks until the user closes
                    // it; corrections are applied to the document.
                    oDoc.CheckSpelling(ref opMissing, ref opMissing, ref opMissing, ref opMissing, ref opMissing,
                                                  ref opMissing, ref opMissing, ref opMissing, ref opMissing, ref opMissing, ref opMissing, ref opMissing);

                    //Instert corrected text
                    Object begin = 0;
                    // Characters.Count includes the document's closing paragraph mark, so stopping
                    // one short drops it. Example: "cat" gives "cat\r", Count 4, and range 0..3
                    // reads "cat".
                    Object end = oDoc.Characters.Count - 1;
                    Microsoft.Office.Interop.Word.Range l = oDoc.Range(ref begin, ref end);
                    text = l.Text;

                    //Make our fake document disappear
                    Object fFalse = false;
                    //quit Word:
                    oWordApp.Quit(ref fFalse, ref omissing, ref omissing);
                }
                catch (Exception ex)
                {
                    // Any failure, including a missing Office install, is reported to the user
                    // here and yields false.
                    GenericArmGUI.getInstance().showErrorMessage("Ошибка проверки орфографии: " + ex.Message + "\r\nПоскольку используется компонент MS Office, данная проверка возможна лишь при установке MS Office на Вашем компьютере.");
                    return false;
                }
                // True means the check ran, not that the text had no errors.
                return true;
            }
        }
    }
}
