namespace MelveLin.engine
{
    /// <summary>
    /// Обработчик нажатия на кнопку "Обновить"
    /// </summary>
    public delegate void ReloadBtnEventHandler();
}
