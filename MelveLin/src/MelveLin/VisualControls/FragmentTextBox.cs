using System;
using System.Drawing;
using System.Windows.Forms;
using MelveLin.GUI;

namespace MelveLin.VisualControls
{
    /// <summary>
    /// Компонент для ввода условий отбора с текстом. 
    /// Содержит в себе тестовый редактор и кнопку с меню для выбора режима отбора
    /// по тексту: всей строки целиком, фрагмента, маски (like), нескольких значений через запятую,
    /// соответствие пустым значениям.
    /// </summary>
    public partial class FragmentTextBox : UserControl
    {
        /// <summary>
        /// Доступные типы режима сравнения текста со значением
        /// </summary>
        public enum TextSearchTypes
        {
            /// <summary>
            /// The menu items are tagged with these modes by index in init(), in this same order,
            /// so this list and the designer's menu order must change together.
            /// </summary>
            FULLTEXT,
            FRAGMENT,
            FRAGMENT_LEFT,
            FRAGMENT_RIGHT,
            LIKE,
            COMMALIST,
            EMPTY,
            /// <summary>
            /// Прежние имена режима "фрагмент"
            /// </summary>
            Fragment = FRAGMENT,
            Contains = FRAGMENT
        }
        /// <summary>
        /// Текущий используемый режим отбора
        /// </summary>
        protected TextSearchTypes currentSearchType;
        /// <summary>
        /// всплывающая подсказка для кнопки выбра режима поиска
        /// </summary>
        private ToolTip tooltip = new ToolTip();
        /// <summary>
        /// Старое значение в поле редактирования текста
        /// </summary>
        protected string oldTextValue = "";

        /// <summary>
        /// Текущий режим отбора по тексту
        /// </summary>
        public TextSearchTypes CurrentSearchType
        {
            get
            {
                return currentSearchType;
            }
            set
            {
                setSearchType( value );
            }
        }

        public FragmentTextBox()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it reads the menu items the designer creates.
            init();
            // Both events are re-raised with this control as sender, not the inner TextBox.
            this.textBox.KeyUp += delegate( Object sender, KeyEventArgs e )
            {
                if ( TextBoxKeyUp != null )
                {
                    TextBoxKeyUp( this, e );
                }
            };
            this.textBox.TextChanged += delegate( Object sender, EventArgs e )
            {
                if ( TextBoxTextChanged != null )
                {
                    TextBoxTextChanged( this, e );
                }
            };
            // Matches the FULLTEXT mode that init() selects. In the designer, or if the GUI
            // instance is absent, the tooltip stays like this and no item is checked.
            tooltip.SetToolTip( this.chooseFragTypeBtn, "Текст целиком" );
            tooltip.AutoPopDelay = 5000;
            tooltip.InitialDelay = 500;
        }

        /// <summary>
        /// Событие нажатия клавиши в поле редактирования текста
        /// </summary>
        public event KeyEventHandler TextBoxKeyUp;
        /// <summary>
        /// Событие изменения чекста в поле редактирования текста
        /// </summary>
        public event EventHandler TextBoxTextChanged;

        /// <summary>
        /// Инициализация компонента
        /// </summary>
        protected void init()
        {
            // Any failure here, such as a missing icon, is swallowed. Items reached before it keep
            // their Tag. currentSearchType keeps its default, FULLTEXT (the first enum value).
            try
            {
                // для дизайнера закрапываемся на месте
                if ( GenericArmGUI.getInstance() == null || DesignMode ) { return; }
                // задаем иконки
                contextMenuStrip1.Items[0].Image = GenericArmGUI.iconsCache.getIcon( "fulltext.png", 16 );
                // Every menu click is resolved through these Tags, so each item needs one.
                contextMenuStrip1.Items[0].Tag = TextSearchTypes.FULLTEXT;
                contextMenuStrip1.Items[1].Image = GenericArmGUI.iconsCache.getIcon( "fragment.png", 16 );
                contextMenuStrip1.Items[1].Tag = TextSearchTypes.FRAGMENT;
                contextMenuStrip1.Items[2].Image = GenericArmGUI.iconsCache.getIcon( "fragment_left.png", 16 );
                contextMenuStrip1.Items[2].Tag = TextSearchTypes.FRAGMENT_LEFT;
                contextMenuStrip1.Items[3].Image = GenericArmGUI.iconsCache.getIcon( "fragment_right.png", 16 );
                contextMenuStrip1.Items[3].Tag = TextSearchTypes.FRAGMENT_RIGHT;
                contextMenuStrip1.Items[4].Image = GenericArmGUI.iconsCache.getIcon( "textlike.png", 16 );
                contextMenuStrip1.Items[4].Tag = TextSearchTypes.LIKE;
                contextMenuStrip1.Items[5].Image = GenericArmGUI.iconsCache.getIcon( "textin.png", 16 );
                contextMenuStrip1.Items[5].Tag = TextSearchTypes.COMMALIST;
                contextMenuStrip1.Items[6].Image = GenericArmGUI.iconsCache.getIcon( "notext.png", 16 );
                contextMenuStrip1.Items[6].Tag = TextSearchTypes.EMPTY;
                // Applied through the menu so that the button icon, the tooltip and the checked
                // mark all follow the mode.
                setSearchType( TextSearchTypes.FULLTEXT );

            }
            catch ( Exception )
            {
            }
        }

        /// <summary>
        /// Устанавливает новый режим отбора данных по тексту
        /// </summary>
        /// <param name="searchType"></param>
        public void setSearchType( TextSearchTypes searchType )
        {
            // In the designer the mode is not stored either.
            if ( DesignMode ) return;
            try
            {
                // The foreach casts every entry to ToolStripMenuItem, so the menu must hold only
                // menu items.
                foreach ( ToolStripMenuItem item in contextMenuStrip1.Items )
                {
                    // Tag holds a boxed enum, and Equals compares its value. Items without a Tag
                    // are never checked.
                    bool isChecked = ( item.Tag != null && item.Tag.Equals( searchType ) );
                    item.Checked = isChecked;
                    if ( isChecked )
                    {
                        chooseFragTypeBtn.Image = item.Image;
                        tooltip.SetToolTip( chooseFragTypeBtn, item.Text );
                        // EMPTY needs no text: the box is locked and shows "x". The user's own
                        // text is kept in oldTextValue.
                        if ( searchType == TextSearchTypes.EMPTY )
                        {
                            this.textBox.Enabled = false;
                            // Stops a repeated EMPTY selection from overwriting the saved text
                            // with the "x" placeholder.
                            if ( textBox.Text != "x" )
                            {
                                oldTextValue = textBox.Text;
                            }
                            this.textBox.Text = "x";
                        }
                        else
                        {
                            // A disabled box is the only marker that EMPTY was the previous mode,
                            // so only then is the saved text put back.
                            if ( !this.textBox.Enabled )
                            {
                                // выбирали пустое значение
                                this.textBox.Text = this.oldTextValue;
                            }
                            this.textBox.Enabled = true;
                        }
                    }

                }
            }
            catch ( Exception )
            {

            }
            // Stored even if updating the menu threw, so the SQL condition always follows the last
            // requested mode.
            currentSearchType = searchType;
        }

        /// <summary>
        /// Выбор режима поиска из списка
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void текстЦеликомToolStripMenuItem_Click( object sender, EventArgs e )
        {
            // One handler serves all seven items; the mode comes from the Tag set in init().
            setSearchType( (TextSearchTypes)( sender as ToolStripMenuItem ).Tag );
        }

        /// <summary>
        /// проверка на то, что по клику на кнопку определить режим отбора по тексту
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chooseFragTypeBtn_Click( object sender, EventArgs e )
        {
            // chooseFragTypeBtn.Location is relative to this control, so converting through this
            // control gives the button's top-left on screen.
            contextMenuStrip1.Show( this.PointToScreen( chooseFragTypeBtn.Location ) );
        }

        // --------------------------------------- для формирования условия на sql_query -----------------------

        /// <summary>
        /// Возвращает часть запрос (условие отбора), которое будет учитывать правила отбора по тексту, 
        /// заданные пользователем.
        /// </summary>
        /// <param name="filterDescription">Состоящий из пользователя человеческое описание того, что происходит в 
        /// процессе отбора</param>
        /// <param name="paramValue">Значение, которое надо положить в параметр запроса</param>
        /// <param name="field">Поле, по которому идет отбор данных</param>
        /// <param name="paramName">Название параметра запроса, в который надо будет положить получившееся значение</param>
        /// <returns>Условие отбора, которое полжно быть добавлено к запросу</returns>
        public string getSQLCondition( string field, string paramName, out string paramValue, out string filterDescription )
        {
            // field is inserted into the SQL text as given. Only the user's text travels as a
            // parameter, and by default it is passed raw.
            string queryRes = field;
            filterDescription = queryRes;

            paramValue = this.textBox.Text;
            // "name" becomes "@name"; "@name" is left as is.
            if ( !paramName.StartsWith( "@" ) )
            {
                paramName = "@" + paramName;
            }
            switch ( currentSearchType )
            {
                case TextSearchTypes.FULLTEXT:
                    queryRes += "=" + paramName;
                    filterDescription = textBox.Text;
                    break;
                case TextSearchTypes.FRAGMENT:
                    queryRes += " LIKE " + paramName;
                    // "abc" becomes "%abc%", which matches the text anywhere in the field.
                    paramValue = "%" + paramValue + "%";
                    filterDescription = textBox.Text + " (фрагмент)";
                    break;
                case TextSearchTypes.FRAGMENT_LEFT:
                    queryRes += " LIKE " + paramName;
                    // "abc" becomes "abc%", which matches values that start with it.
                    paramValue = paramValue + "%";
                    filterDescription = textBox.Text + " (начало)";
                    break;
                case TextSearchTypes.FRAGMENT_RIGHT:
                    queryRes += " LIKE " + paramName;
                    // "abc" becomes "%abc", which matches values that end with it.
                    paramValue = "%" + paramValue;
                    filterDescription = textBox.Text + " (конец)";
                    break;
                // The text goes out unchanged, so the user writes their own % and _ wildcards.
                case TextSearchTypes.LIKE:
                    queryRes += " LIKE " + paramName;
                    filterDescription = textBox.Text + " (маска)";
                    break;
                case TextSearchTypes.COMMALIST:
                    // This mode does not use the parameter; the values are written into the SQL
                    // with single quotes doubled. "a,b'c" gives IN ('a','b''c'), and "a, b" keeps
                    // the space: IN ('a',' b').
                    string s = textBox.Text.Replace( "'", "''" );
                    s = s.Replace( ",", "','" );
                    queryRes += " IN ('" + s + "')";
                    filterDescription = " из списка " + textBox.Text;
                    break;
                case TextSearchTypes.EMPTY:
                    // The whole condition is replaced and the parameter is not referenced. This
                    // matches both '' and NULL.
                    queryRes = "(" + field + "='' OR " + field + " IS NULL)";
                    filterDescription = "пустое значение";
                    break;
            }
            return queryRes;
        }


    }
}
