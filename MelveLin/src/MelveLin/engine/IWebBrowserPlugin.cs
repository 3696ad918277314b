using System.Windows.Forms;

namespace MelveLin.engine
{
    /// <summary>
    /// Плагин-обработчик навигации по Web-броузеру предпросмотра. В плагин-обработчик передается 
    /// URL страницы, на которую будет выполняться навигация (с заголовками), плагин может изменить 
    /// страницу для навигации, вернуть операцию навигации как завершенную либо незавершенную, и т.д.. 
    /// Например, при переходе на страницу "Просмотр"-тело документа будет перехвачено в виде 
    /// выполнения действия.
    /// </summary>
    public interface IWebBrowserPlugin
    {
        /// <summary>
        /// Движок АРМа
        /// </summary>
        GenericArmEngine Engine { get; set; }

        /// <summary>
        /// Перехватчик начала навигации
        /// </summary>
        /// <param name="Browser"></param>
        /// <param name="e"></param>
        void onNavigating(WebBrowser Browser, WebBrowserNavigatingEventArgs e);

        /// <summary>
        /// Перехватчик окончания навигации
        /// </summary>
        /// <param name="Browser"></param>
        /// <param name="e"></param>
        void onDocumentCompleted(WebBrowser Browser, WebBrowserDocumentCompletedEventArgs e);
        
    }
}
