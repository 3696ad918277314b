using System.Windows.Forms;

namespace MelveLin.GUI
{
    /// <summary>
    /// Основная форма АРМа
    /// </summary>
    public interface IGenericArmMainForm
    {
        /// <summary>
        /// Возвращает вершину дерева папок
        /// </summary>
        /// <returns></returns>
        TreeView getMainTreeView();

        /// <summary>
        /// Возвращает основное меню
        /// </summary>
        /// <returns></returns>
        MenuStrip getMainMenu();
        
        /// <summary>
        /// Возвращает основное тулбар
        /// </summary>
        /// <returns></returns>
        ToolStrip getMainToolbar();
        
        /// <summary>
        /// Возвращает панель фильтра документов
        /// </summary>
        /// <returns></returns>
        GroupBox getDocFilterBox();
        
        /// <summary>
        /// Возвращает окно предпросмотра
        /// </summary>
        /// <returns></returns>
        WebBrowser getPreviewArea();
        
        /// <summary>
        /// Возвращает список "Лист-габитов"
        /// </summary>
        /// <returns></returns>
        ListView getDocList();
        
        /// <summary>
        /// Возвращает 16*16
        /// </summary>
        /// <returns></returns>
        ImageList getDocImageList();
        
        /// <summary>
        /// Возвращает 24*24
        /// </summary>
        /// <returns></returns>
        ImageList getDocImageList24();
        
        /// <summary>
        /// Возвращает 32*32
        /// </summary>
        /// <returns></returns>
        ImageList getDocImageList32();
        
        /// <summary>
        /// Возвращает иконки для состояния документов. Кэшируемая картинка
        /// </summary>
        /// <returns></returns>
        ImageList getStateImageList();
        
        /// <summary>
        /// Возвращет нижний прогресс-бар
        /// </summary>
        /// <returns></returns>
        ToolStripProgressBar getProgressBar();
        
        /// <summary>
        /// Возвращает label статуса вобщем
        /// </summary>
        /// <returns></returns>
        ToolStripLabel getStateLabel();

        /// <summary>
        /// Возвращает лейбл предупреждений
        /// </summary>
        /// <returns></returns>
        LinkLabel getWarningsLabel();

        /// <summary>
        /// Экшн диспетчер. Диспетчеризует по имени sender.Name
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void actionDispatcher(object sender, System.EventArgs e);

        /// <summary>
        /// Возвращает правый сплит-контейнер
        /// </summary>
        /// <returns></returns>
        SplitContainer getRightSplitContainer();

        /// <summary>
        /// Возвращает описание текущего списка документов
        /// </summary>
        /// <returns></returns>
        string getCurrentDocListDescription();
    }
}
