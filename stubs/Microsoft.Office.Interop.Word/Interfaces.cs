// Stand-in for the Word object model interfaces that MelveLin.util.MSWordUtils calls
// (Application, Documents, _Document, Words, Range, ProofreadingErrors, Characters).
namespace Microsoft.Office.Interop.Word
{
	/// <summary>
	/// Unlike the Word interop assembly, where Application carries a CoClass so that new
	/// Application() starts Word, this stub interface cannot be created with new.
	/// </summary>
	public interface Application
	{
		bool Visible { get; set; }
		Documents Documents { get; }
		void Quit(ref object saveChanges, ref object originalFormat, ref object routeDocument);
	}

	public interface Documents
	{
		_Document Add(ref object template, ref object newTemplate, ref object documentType, ref object visible);
	}

	public interface _Document
	{
		Words Words { get; }
		ProofreadingErrors SpellingErrors { get; }
		Characters Characters { get; }
		void CheckSpelling(ref object customDictionary, ref object ignoreUppercase, ref object alwaysSuggest, ref object customDictionary2,
			ref object customDictionary3, ref object customDictionary4, ref object customDictionary5, ref object customDictionary6,
			ref object customDictionary7, ref object customDictionary8, ref object customDictionary9, ref object customDictionary10);
		Range Range(ref object start, ref object end);
	}

	public interface Words
	{
		Range First { get; }
	}

	public interface Range
	{
		string Text { get; set; }
		void InsertBefore(string text);
	}

	public interface ProofreadingErrors
	{
		int Count { get; }
	}

	public interface Characters
	{
		int Count { get; }
	}
}
