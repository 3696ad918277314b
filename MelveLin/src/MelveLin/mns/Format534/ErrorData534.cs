namespace MelveLin.mns.Format534
{
    /// <summary>
    /// Ошибка в одном файле принятого пакета: текст, код, имя файла.
    /// </summary>
    public class ErrorData534
    {
        public string ErrorMessage { get; set; }
        public string ErrorCode { get; set; }
        public string FileName { get; set; }

        public ErrorData534(string errorMessage, string errorCode, string fileName)
        {
            ErrorMessage = errorMessage;
            ErrorCode = errorCode;
            FileName = fileName;
        }
    }
}
