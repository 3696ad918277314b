/*
 * Edits an address document whose input controls are tied to XML tags through XmlTagName, such as
 * Index, RegionCode, Street and StreetType. The base form saves them, and saveToXML then blanks
 * any type tag whose name field is empty. GenerateExternalXML is static and works from saved XML
 * only: it copies those tags into attributes with Russian names on another node. The link label
 * calls a lookup dialog and passes its address dictionary to FIASHelper, which fills the same
 * controls. init expects the controls to exist, so it can only follow a full construction, one
 * made while plugins were not loading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using Courier.NET.engine;
using Courier.NET.VisualComponents;
using MelveLin.util;
using ICSharpCode.SharpZipLib.Zip;
using CourierPluginNalogPFR.Utils;
using Courier.NET.Interface;
using MelveLin.engine;

namespace CourierPluginNalogPFR
{
  /// <summary>
  /// Address editing form.
  /// </summary>
  [CourierDocForm]
  public class AddressEditForm:CourierDocumentBaseForm
  {
    public System.Windows.Forms.GroupBox AddressGroupBox;
    /// <summary>
    /// Offers entries of the "Cities" reference and is shown through the "${Название}" template; it
    /// saves under the "City" tag, which GenerateExternalXML reads.
    /// </summary>
    private Courier.NET.VisualComponents.ReferencePicker cityPicker;
    public System.Windows.Forms.Label label11;
    private Courier.NET.VisualComponents.CourierTextBox flat;
    public Courier.NET.VisualComponents.CourierTextBox corps;
    public Courier.NET.VisualComponents.CourierTextBox house;
    public Courier.NET.VisualComponents.CourierComboBox city2Suffix;
    public Courier.NET.VisualComponents.CourierComboBox streetSuffix;
    public Courier.NET.VisualComponents.CourierComboBox districtSuffix;
    public Courier.NET.VisualComponents.CourierTextBox city2;
    public Courier.NET.VisualComponents.CourierTextBox street;
    public Courier.NET.VisualComponents.CourierTextBox district;
    public Courier.NET.VisualComponents.CourierTextBox region;
    public System.Windows.Forms.Label label10;
    public System.Windows.Forms.Label label9;
    public System.Windows.Forms.Label label16;
    public System.Windows.Forms.Label label15;
    public System.Windows.Forms.Label label14;
    public System.Windows.Forms.Label label13;
    public System.Windows.Forms.Label label12;
    public System.Windows.Forms.Label label8;
    public Courier.NET.VisualComponents.CourierTextBox index;
    /// <summary>
    /// Disposed in Dispose only when it is not null.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.LinkLabel FIASLinkLabel;

    public AddressEditForm()
    {
      // Set before the early return, so even an instance built without controls reports its
      // document type.
      DocType = "Address";
      // While plugins are still loading the form is built only to read DocType, so controls are
      // not created and any member touching them would fail.
      if (GenericPluginsManager.pluginsLoadingInProgress) return;
      //
      // The InitializeComponent() call is required for Windows Forms designer support.
      //
      InitializeComponent();
    }

    public override void init(CourierEngine engine)
    {
      // The base initialisation runs first; the next line reads FIASLinkLabel, which is null if
      // InitializeComponent was skipped.
      base.init(engine);
      // The register lookup is offered only when a "FIASUrl" setting exists under "GUI".
      FIASLinkLabel.Enabled = !string.IsNullOrEmpty(CourierEngine.Instance.getSetting("GUI", "FIASUrl"));
    }

    public static void GenerateExternalXML( string xmlstring, XmlNode node )
    {
      // A separate scratch document holds the parse, so the target node's document gains nothing
      // except the attributes set below.
      XmlDocument tempDoc = new XmlDocument();
      tempDoc.AppendChild( tempDoc.CreateElement( "Root" ) );
      XmlElement de = tempDoc.DocumentElement;
      // The saved fragment may have several top-level elements, so it is parsed under a temporary
      // root before lookups.
      de.InnerXml = xmlstring;
      // Attributes are set only where still absent on the target node, so values already present
      // there are kept; a tag missing from the saved XML adds no attribute.
      setAttr( de, node, "RegionCode", "КодРегион" );
      // City is taken from the picker's "value" attribute rather than its inner text, unlike the
      // other fields.
      setCityAttr(de, node, "City", "Город");
      // For example, a saved fragment "<House>12</House><Index>123456</Index>" with no Дом or
      // Индекс attribute yet gives Дом="12" and Индекс="123456".
      setAttr( de, node, "House", "Дом" );
      setAttr( de, node, "Index","Индекс" );
      setAttr( de, node, "Apartment", "Кварт" );
      setAttr( de, node, "Corp","Корпус" );


      // Each part is written only when its name is non-blank; the type is appended after a space
      // and the result trimmed, so "Ленина" with type "ул" becomes "Ленина ул", and an empty type
      // leaves just the name.
      if( !string.IsNullOrWhiteSpace( getTagValue( de, "Locality" ) ) )
      {
        // The value is built again for each call, so each tag is looked up twice, once in the test
        // and once here.
        string nasP = getTagValue( de, "Locality" ) + " " + getTagValue( de, "LocalityType" );
        XmlUtil.setAttrValueIfNull(node, "НаселПункт", nasP.Trim());
      }
      if (!string.IsNullOrWhiteSpace(getTagValue(de, "District")))
      {
        string area = getTagValue(de, "District") + " " + getTagValue(de, "DistrictType");
        XmlUtil.setAttrValueIfNull(node, "Район", area.Trim());
      }
      if (!string.IsNullOrWhiteSpace(getTagValue(de, "Street")))
      {
        string street = getTagValue(de, "Street") + " " + getTagValue(de, "StreetType");
        XmlUtil.setAttrValueIfNull(node, "Улица", street.Trim());
      }
    }

    public override void saveToXML(XmlNode docNode)
    {
      // The clearing below runs after the base save, so it changes what was just written; run
      // before it, the base save would overwrite it.
      base.saveToXML(docNode);
      // The base save writes the suffix combos unconditionally; clearing a suffix whose name is
      // empty keeps a stray type like "ул" from being saved without its street.
      if (string.IsNullOrEmpty(city2.Text))
        setNodeInnerText(docNode, city2Suffix.XmlTagName);
      if (string.IsNullOrEmpty(district.Text))
        setNodeInnerText(docNode, districtSuffix.XmlTagName);
      if (string.IsNullOrEmpty(street.Text))
        setNodeInnerText(docNode, streetSuffix.XmlTagName);
    }

    /// <summary>
    /// Does nothing when the tag is absent; the default value clears the node's text.
    /// </summary>
    private void setNodeInnerText(XmlNode node, string nodeName, string value = "")
    {
      // Only the first matching subnode changes, so a duplicate tag keeps its text.
      XmlNode Node = XmlUtil.getFirstSubnodeByTag(node, nodeName);
      if (Node != null)
        Node.InnerText = value;
    }

    /// <summary>
    /// Returns an empty string for a missing tag, so callers treat absent and empty alike.
    /// </summary>
    private static string getTagValue( XmlNode node, string tagName )
    {
      // Only the first matching subnode is read.
      XmlNode innerNode = XmlUtil.getFirstSubnodeByTag( node, tagName );
      if( innerNode==null ) return "";
      return innerNode.InnerText;
    }

    private static void setAttr( XmlNode node1, XmlNode node2, string tagName, string attrName )
    {
      // Missing tags return early, so the existing attribute stays unchanged or stays absent.
      XmlNode innerNode = XmlUtil.getFirstSubnodeByTag( node1, tagName );
      if( innerNode==null )
        return;
      XmlUtil.setAttrValueIfNull( node2, attrName, innerNode.InnerText );
    }

    private static void setCityAttr(XmlNode node1, XmlNode node2, string tagName, string attrName)
    {
      XmlNode innerNode = XmlUtil.getFirstSubnodeByTag(node1, tagName);
      if (innerNode == null)
        return;
      // The value comes from the picker node's "value" attribute, so a City tag without that
      // attribute carries no inner text to this node.
      XmlUtil.setAttrValueIfNull(node2, attrName, XmlUtil.getAttrValue(innerNode, "value"));
    }

    #region Код, автоматически созданный конструктором форм Windows
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if( components != null )
        {
          // Only the designer container is released here; the controls themselves are left to the
          // base Dispose.
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }
    
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.AddressGroupBox = new System.Windows.Forms.GroupBox();
      this.FIASLinkLabel = new System.Windows.Forms.LinkLabel();
      this.cityPicker = new Courier.NET.VisualComponents.ReferencePicker();
      this.flat = new Courier.NET.VisualComponents.CourierTextBox();
      this.corps = new Courier.NET.VisualComponents.CourierTextBox();
      this.house = new Courier.NET.VisualComponents.CourierTextBox();
      this.city2Suffix = new Courier.NET.VisualComponents.CourierComboBox();
      this.streetSuffix = new Courier.NET.VisualComponents.CourierComboBox();
      this.districtSuffix = new Courier.NET.VisualComponents.CourierComboBox();
      this.city2 = new Courier.NET.VisualComponents.CourierTextBox();
      this.street = new Courier.NET.VisualComponents.CourierTextBox();
      this.district = new Courier.NET.VisualComponents.CourierTextBox();
      this.region = new Courier.NET.VisualComponents.CourierTextBox();
      this.index = new Courier.NET.VisualComponents.CourierTextBox();
      this.label11 = new System.Windows.Forms.Label();
      this.label10 = new System.Windows.Forms.Label();
      this.label9 = new System.Windows.Forms.Label();
      this.label16 = new System.Windows.Forms.Label();
      this.label15 = new System.Windows.Forms.Label();
      this.label14 = new System.Windows.Forms.Label();
      this.label13 = new System.Windows.Forms.Label();
      this.label12 = new System.Windows.Forms.Label();
      this.label8 = new System.Windows.Forms.Label();
      this.panel1.SuspendLayout();
      this.AddressGroupBox.SuspendLayout();
      this.SuspendLayout();
      // 
      // cancelButton
      // 
      this.cancelButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
      this.cancelButton.UseCompatibleTextRendering = true;
      // 
      // okButton
      // 
      this.okButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
      this.okButton.UseCompatibleTextRendering = true;
      // 
      // panel1
      // 
      this.panel1.BackColor = System.Drawing.Color.Black;
      this.panel1.Location = new System.Drawing.Point(0, 170);
      this.panel1.Size = new System.Drawing.Size(763, 47);
      // 
      // F12HintLabel
      // 
      this.F12HintLabel.ForeColor = System.Drawing.Color.FloralWhite;
      // 
      // AddressGroupBox
      // 
      this.AddressGroupBox.Controls.Add(this.FIASLinkLabel);
      this.AddressGroupBox.Controls.Add(this.cityPicker);
      this.AddressGroupBox.Controls.Add(this.flat);
      this.AddressGroupBox.Controls.Add(this.corps);
      this.AddressGroupBox.Controls.Add(this.house);
      this.AddressGroupBox.Controls.Add(this.city2Suffix);
      this.AddressGroupBox.Controls.Add(this.streetSuffix);
      this.AddressGroupBox.Controls.Add(this.districtSuffix);
      this.AddressGroupBox.Controls.Add(this.city2);
      this.AddressGroupBox.Controls.Add(this.street);
      this.AddressGroupBox.Controls.Add(this.district);
      this.AddressGroupBox.Controls.Add(this.region);
      this.AddressGroupBox.Controls.Add(this.index);
      this.AddressGroupBox.Controls.Add(this.label11);
      this.AddressGroupBox.Controls.Add(this.label10);
      this.AddressGroupBox.Controls.Add(this.label9);
      this.AddressGroupBox.Controls.Add(this.label16);
      this.AddressGroupBox.Controls.Add(this.label15);
      this.AddressGroupBox.Controls.Add(this.label14);
      this.AddressGroupBox.Controls.Add(this.label13);
      this.AddressGroupBox.Controls.Add(this.label12);
      this.AddressGroupBox.Controls.Add(this.label8);
      this.AddressGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this.AddressGroupBox.Location = new System.Drawing.Point(0, 62);
      this.AddressGroupBox.Name = "AddressGroupBox";
      this.AddressGroupBox.Size = new System.Drawing.Size(763, 108);
      this.AddressGroupBox.TabIndex = 9;
      this.AddressGroupBox.TabStop = false;
      this.AddressGroupBox.Text = "Адрес организации/ИЧП";
      // 
      // FIASLinkLabel
      // 
      this.FIASLinkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.FIASLinkLabel.AutoSize = true;
      this.FIASLinkLabel.Location = new System.Drawing.Point(638, 92);
      this.FIASLinkLabel.Name = "FIASLinkLabel";
      this.FIASLinkLabel.Size = new System.Drawing.Size(112, 13);
      this.FIASLinkLabel.TabIndex = 13;
      this.FIASLinkLabel.TabStop = true;
      this.FIASLinkLabel.Text = "Заполнить по ФИАС";
      this.FIASLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.FIASLinkLabel_LinkClicked);
      // 
      // cityPicker
      // 
      this.cityPicker.AllowCustomValue = false;
      this.cityPicker.CheckPattern = null;
      this.cityPicker.Description = "Город";
      this.cityPicker.DontCheckEmpty = false;
      this.cityPicker.ExternalXMLField = null;
      this.cityPicker.ExternalXMLWriteEmpty = false;
      this.cityPicker.form = null;
      this.cityPicker.IsDocHeader = false;
      this.cityPicker.IsExternalXMLAttr = false;
      this.cityPicker.Location = new System.Drawing.Point(552, 21);
      this.cityPicker.Name = "cityPicker";
      this.cityPicker.ReferenceCategory = "Cities";
      this.cityPicker.Required = false;
      this.cityPicker.SelectCriteria = null;
      this.cityPicker.Size = new System.Drawing.Size(198, 26);
      this.cityPicker.TabIndex = 12;
      this.cityPicker.TextTemplate = "${Название}";
      this.cityPicker.ToolTipText = null;
      this.cityPicker.XmlTagName = "City";
      // 
      // flat
      // 
      this.flat.BackColor = System.Drawing.Color.AntiqueWhite;
      this.flat.CheckPattern = "^.{1,8}$";
      this.flat.DefaultProperty = "Квартира";
      this.flat.Description = "Квартира";
      this.flat.DontCheckEmpty = false;
      this.flat.ExternalXMLField = null;
      this.flat.ExternalXMLWriteEmpty = false;
      this.flat.ForeColor = System.Drawing.Color.Black;
      this.flat.form = null;
      this.flat.IsDocHeader = false;
      this.flat.IsExternalXMLAttr = false;
      this.flat.Location = new System.Drawing.Point(711, 54);
      this.flat.Name = "flat";
      this.flat.Required = false;
      this.flat.Size = new System.Drawing.Size(39, 20);
      this.flat.TabIndex = 11;
      this.flat.ToolTipText = null;
      this.flat.TrimTextValue = true;
      this.flat.XmlTagName = "Apartment";
      // 
      // corps
      // 
      this.corps.BackColor = System.Drawing.Color.AntiqueWhite;
      this.corps.CheckPattern = "^.{1,8}$";
      this.corps.DefaultProperty = "Корпус";
      this.corps.Description = "Корпус";
      this.corps.DontCheckEmpty = false;
      this.corps.ExternalXMLField = null;
      this.corps.ExternalXMLWriteEmpty = false;
      this.corps.ForeColor = System.Drawing.Color.Black;
      this.corps.form = null;
      this.corps.IsDocHeader = false;
      this.corps.IsExternalXMLAttr = false;
      this.corps.Location = new System.Drawing.Point(637, 54);
      this.corps.MaxLength = 30;
      this.corps.Name = "corps";
      this.corps.Required = false;
      this.corps.Size = new System.Drawing.Size(36, 20);
      this.corps.TabIndex = 10;
      this.corps.ToolTipText = null;
      this.corps.TrimTextValue = true;
      this.corps.XmlTagName = "Corp";
      // 
      // house
      // 
      this.house.BackColor = System.Drawing.Color.AntiqueWhite;
      this.house.CheckPattern = "^.{1,8}$";
      this.house.DefaultProperty = "Дом";
      this.house.Description = "Дом";
      this.house.DontCheckEmpty = false;
      this.house.ExternalXMLField = null;
      this.house.ExternalXMLWriteEmpty = false;
      this.house.ForeColor = System.Drawing.Color.Black;
      this.house.form = null;
      this.house.IsDocHeader = false;
      this.house.IsExternalXMLAttr = false;
      this.house.Location = new System.Drawing.Point(552, 54);
      this.house.MaxLength = 30;
      this.house.Name = "house";
      this.house.Required = false;
      this.house.Size = new System.Drawing.Size(35, 20);
      this.house.TabIndex = 9;
      this.house.ToolTipText = null;
      this.house.TrimTextValue = true;
      this.house.XmlTagName = "House";
      // 
      // city2Suffix
      // 
      this.city2Suffix.BackColor = System.Drawing.Color.AntiqueWhite;
      this.city2Suffix.CheckPattern = null;
      this.city2Suffix.Description = null;
      this.city2Suffix.DontCheckEmpty = false;
      this.city2Suffix.ExternalXMLField = null;
      this.city2Suffix.ExternalXMLWriteEmpty = false;
      this.city2Suffix.form = null;
      this.city2Suffix.FormattingEnabled = true;
      this.city2Suffix.IsDocHeader = false;
      this.city2Suffix.IsExternalXMLAttr = false;
      this.city2Suffix.Items.AddRange(new object[] {
            "г",
            "мкр",
            "пгт",
            "п",
            "п/о",
            "рп",
            "нп",
            "д",
            "х",
            "с",
            "сл",
            "аул",
            "ст-ца",
            "ст",
            "ж/д ст",
            "рсд",
            "п/ст",
            "починок"});
      this.city2Suffix.ItemTextFormat = null;
      this.city2Suffix.Location = new System.Drawing.Point(223, 54);
      this.city2Suffix.Name = "city2Suffix";
      this.city2Suffix.Reference = null;
      this.city2Suffix.Required = false;
      this.city2Suffix.ShowItemsToolTip = false;
      this.city2Suffix.Size = new System.Drawing.Size(49, 21);
      this.city2Suffix.TabIndex = 6;
      this.city2Suffix.ToolTipText = null;
      this.city2Suffix.XmlTagName = "LocalityType";
      // 
      // streetSuffix
      // 
      this.streetSuffix.BackColor = System.Drawing.Color.AntiqueWhite;
      this.streetSuffix.CheckPattern = null;
      this.streetSuffix.Description = null;
      this.streetSuffix.DontCheckEmpty = false;
      this.streetSuffix.ExternalXMLField = null;
      this.streetSuffix.ExternalXMLWriteEmpty = false;
      this.streetSuffix.form = null;
      this.streetSuffix.FormattingEnabled = true;
      this.streetSuffix.IsDocHeader = false;
      this.streetSuffix.IsExternalXMLAttr = false;
      this.streetSuffix.Items.AddRange(new object[] {
            "ул",
            "пр-кт",
            "б-р",
            "пл",
            "аллея",
            "наб",
            "ш",
            "тер",
            "пер",
            "линия",
            "п",
            "проезд",
            "заезд",
            "сад",
            "парк",
            "туп",
            "кольцо",
            "кв-л",
            "уч-к",
            "городок",
            "км",
            "канал",
            "мост",
            "остров",
            "коса",
            "спуск"});
      this.streetSuffix.ItemTextFormat = null;
      this.streetSuffix.Location = new System.Drawing.Point(449, 54);
      this.streetSuffix.Name = "streetSuffix";
      this.streetSuffix.Reference = null;
      this.streetSuffix.Required = false;
      this.streetSuffix.ShowItemsToolTip = false;
      this.streetSuffix.Size = new System.Drawing.Size(49, 21);
      this.streetSuffix.TabIndex = 8;
      this.streetSuffix.ToolTipText = null;
      this.streetSuffix.XmlTagName = "StreetType";
      // 
      // districtSuffix
      // 
      this.districtSuffix.BackColor = System.Drawing.Color.AntiqueWhite;
      this.districtSuffix.CheckPattern = null;
      this.districtSuffix.Description = null;
      this.districtSuffix.DontCheckEmpty = false;
      this.districtSuffix.ExternalXMLField = null;
      this.districtSuffix.ExternalXMLWriteEmpty = false;
      this.districtSuffix.form = null;
      this.districtSuffix.FormattingEnabled = true;
      this.districtSuffix.IsDocHeader = false;
      this.districtSuffix.IsExternalXMLAttr = false;
      this.districtSuffix.Items.AddRange(new object[] {
            "р-н",
            "обл"});
      this.districtSuffix.ItemTextFormat = null;
      this.districtSuffix.Location = new System.Drawing.Point(449, 24);
      this.districtSuffix.Name = "districtSuffix";
      this.districtSuffix.Reference = null;
      this.districtSuffix.Required = false;
      this.districtSuffix.ShowItemsToolTip = false;
      this.districtSuffix.Size = new System.Drawing.Size(49, 21);
      this.districtSuffix.TabIndex = 3;
      this.districtSuffix.ToolTipText = null;
      this.districtSuffix.XmlTagName = "DistrictType";
      // 
      // city2
      // 
      this.city2.BackColor = System.Drawing.Color.AntiqueWhite;
      this.city2.CheckPattern = "[а-яА-Я-]{2,30}";
      this.city2.DefaultProperty = null;
      this.city2.Description = "Населенный пункт";
      this.city2.DontCheckEmpty = false;
      this.city2.ExternalXMLField = null;
      this.city2.ExternalXMLWriteEmpty = false;
      this.city2.ForeColor = System.Drawing.Color.Black;
      this.city2.form = null;
      this.city2.IsDocHeader = false;
      this.city2.IsExternalXMLAttr = false;
      this.city2.Location = new System.Drawing.Point(79, 54);
      this.city2.MaxLength = 30;
      this.city2.Name = "city2";
      this.city2.Required = false;
      this.city2.Size = new System.Drawing.Size(138, 20);
      this.city2.TabIndex = 5;
      this.city2.ToolTipText = null;
      this.city2.TrimTextValue = true;
      this.city2.XmlTagName = "Locality";
      // 
      // street
      // 
      this.street.BackColor = System.Drawing.Color.AntiqueWhite;
      this.street.CheckPattern = "";
      this.street.DefaultProperty = null;
      this.street.Description = "Улица";
      this.street.DontCheckEmpty = false;
      this.street.ExternalXMLField = null;
      this.street.ExternalXMLWriteEmpty = false;
      this.street.ForeColor = System.Drawing.Color.Black;
      this.street.form = null;
      this.street.IsDocHeader = false;
      this.street.IsExternalXMLAttr = false;
      this.street.Location = new System.Drawing.Point(324, 54);
      this.street.MaxLength = 30;
      this.street.Name = "street";
      this.street.Required = false;
      this.street.Size = new System.Drawing.Size(119, 20);
      this.street.TabIndex = 7;
      this.street.ToolTipText = null;
      this.street.TrimTextValue = true;
      this.street.XmlTagName = "Street";
      // 
      // district
      // 
      this.district.BackColor = System.Drawing.Color.AntiqueWhite;
      this.district.CheckPattern = "";
      this.district.DefaultProperty = null;
      this.district.Description = "Район";
      this.district.DontCheckEmpty = false;
      this.district.ExternalXMLField = null;
      this.district.ExternalXMLWriteEmpty = false;
      this.district.ForeColor = System.Drawing.Color.Black;
      this.district.form = null;
      this.district.IsDocHeader = false;
      this.district.IsExternalXMLAttr = false;
      this.district.Location = new System.Drawing.Point(324, 24);
      this.district.MaxLength = 30;
      this.district.Name = "district";
      this.district.Required = false;
      this.district.Size = new System.Drawing.Size(119, 20);
      this.district.TabIndex = 2;
      this.district.ToolTipText = null;
      this.district.TrimTextValue = true;
      this.district.XmlTagName = "District";
      // 
      // region
      // 
      this.region.BackColor = System.Drawing.Color.White;
      this.region.CheckPattern = "\\d{2}";
      this.region.DefaultProperty = null;
      this.region.Description = "Код региона";
      this.region.DontCheckEmpty = false;
      this.region.ExternalXMLField = null;
      this.region.ExternalXMLWriteEmpty = false;
      this.region.ForeColor = System.Drawing.Color.Black;
      this.region.form = null;
      this.region.IsDocHeader = false;
      this.region.IsExternalXMLAttr = false;
      this.region.Location = new System.Drawing.Point(223, 24);
      this.region.MaxLength = 2;
      this.region.Name = "region";
      this.region.Required = true;
      this.region.Size = new System.Drawing.Size(46, 20);
      this.region.TabIndex = 1;
      this.region.ToolTipText = null;
      this.region.TrimTextValue = true;
      this.region.XmlTagName = "RegionCode";
      // 
      // index
      // 
      this.index.BackColor = System.Drawing.Color.AntiqueWhite;
      this.index.CheckPattern = "\\d{6}";
      this.index.DefaultProperty = null;
      this.index.Description = "Индекс";
      this.index.DontCheckEmpty = false;
      this.index.ExternalXMLField = null;
      this.index.ExternalXMLWriteEmpty = false;
      this.index.ForeColor = System.Drawing.Color.Black;
      this.index.form = null;
      this.index.IsDocHeader = false;
      this.index.IsExternalXMLAttr = false;
      this.index.Location = new System.Drawing.Point(79, 24);
      this.index.MaxLength = 6;
      this.index.Name = "index";
      this.index.Required = false;
      this.index.Size = new System.Drawing.Size(56, 20);
      this.index.TabIndex = 0;
      this.index.ToolTipText = "Почтовый индекс";
      this.index.TrimTextValue = true;
      this.index.XmlTagName = "Index";
      // 
      // label11
      // 
      this.label11.AutoSize = true;
      this.label11.Location = new System.Drawing.Point(506, 27);
      this.label11.Name = "label11";
      this.label11.Size = new System.Drawing.Size(40, 13);
      this.label11.TabIndex = 0;
      this.label11.Text = "Город:";
      // 
      // label10
      // 
      this.label10.AutoSize = true;
      this.label10.Location = new System.Drawing.Point(277, 27);
      this.label10.Name = "label10";
      this.label10.Size = new System.Drawing.Size(41, 13);
      this.label10.TabIndex = 0;
      this.label10.Text = "Район:";
      // 
      // label9
      // 
      this.label9.AutoSize = true;
      this.label9.Location = new System.Drawing.Point(144, 27);
      this.label9.Name = "label9";
      this.label9.Size = new System.Drawing.Size(73, 13);
      this.label9.TabIndex = 0;
      this.label9.Text = "Код региона:";
      // 
      // label16
      // 
      this.label16.AutoSize = true;
      this.label16.Location = new System.Drawing.Point(679, 57);
      this.label16.Name = "label16";
      this.label16.Size = new System.Drawing.Size(26, 13);
      this.label16.TabIndex = 0;
      this.label16.Text = "Кв.:";
      // 
      // label15
      // 
      this.label15.AutoSize = true;
      this.label15.Location = new System.Drawing.Point(593, 57);
      this.label15.Name = "label15";
      this.label15.Size = new System.Drawing.Size(38, 13);
      this.label15.TabIndex = 0;
      this.label15.Text = "Корп.:";
      // 
      // label14
      // 
      this.label14.AutoSize = true;
      this.label14.Location = new System.Drawing.Point(506, 57);
      this.label14.Name = "label14";
      this.label14.Size = new System.Drawing.Size(33, 13);
      this.label14.TabIndex = 0;
      this.label14.Text = "Дом:";
      // 
      // label13
      // 
      this.label13.AutoSize = true;
      this.label13.Location = new System.Drawing.Point(278, 57);
      this.label13.Name = "label13";
      this.label13.Size = new System.Drawing.Size(42, 13);
      this.label13.TabIndex = 0;
      this.label13.Text = "Улица:";
      // 
      // label12
      // 
      this.label12.AutoSize = true;
      this.label12.Location = new System.Drawing.Point(12, 57);
      this.label12.Name = "label12";
      this.label12.Size = new System.Drawing.Size(61, 13);
      this.label12.TabIndex = 0;
      this.label12.Text = "Нас пункт:";
      // 
      // label8
      // 
      this.label8.AutoSize = true;
      this.label8.Location = new System.Drawing.Point(25, 27);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(48, 13);
      this.label8.TabIndex = 0;
      this.label8.Text = "Индекс:";
      // 
      // AddressEditForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(763, 217);
      this.Controls.Add(this.AddressGroupBox);
      this.DocType = "Address";
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.Name = "AddressEditForm";
      this.Text = "Редактирование адреса";
      this.Controls.SetChildIndex(this.panel1, 0);
      this.Controls.SetChildIndex(this.AddressGroupBox, 0);
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.AddressGroupBox.ResumeLayout(false);
      this.AddressGroupBox.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    private void FIASLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      // The using block disposes the lookup form at the end, both after a fill and after the early
      // return for a null result.
      using(FIASOnlineForm form = new FIASOnlineForm())
      {
        Dictionary<string, string> address = form.getAddress();
        // A null result means the lookup dialog produced no address, and the fields are left
        // unchanged.
        if(address == null)
          return;

        // The argument order must match the helper's parameter order, since several controls share
        // a type and a swap would still compile.
        FIASHelper.fillForm(address, index, region, district, districtSuffix, cityPicker, city2, city2Suffix, street, streetSuffix, house, corps, flat, null);
      }
    }
  }
}
