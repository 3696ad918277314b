<?xml version="1.0" encoding="utf-8"?>
<!-- Просмотр налоговой декларации по НДС (КНД 1151001, формат 5.08): реквизиты документа, налогоплательщик,
     подписант и разделы декларации (элементы с атрибутами) списком -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="windows-1251" indent="yes"/>
  <xsl:template match="/">
    <html>
      <head><title><xsl:value-of select="Файл/@ИдФайл"/></title>
        <style>body{font-family:Arial;font-size:10pt} table{border-collapse:collapse} td,th{border:1px solid #999;padding:2px 6px;text-align:left}</style>
      </head>
      <body>
        <xsl:for-each select="Файл/Документ">
          <h3>Налоговая декларация по НДС (КНД <xsl:value-of select="@КНД"/>) от <xsl:value-of select="@ДатаДок"/></h3>
          <table>
            <tr><th>Налогоплательщик</th><td><xsl:value-of select="СвНП/НПЮЛ/@НаимОрг"/>
              <xsl:value-of select="concat(СвНП/НПФЛ/ФИО/@Фамилия, ' ', СвНП/НПФЛ/ФИО/@Имя, ' ', СвНП/НПФЛ/ФИО/@Отчество)"/></td></tr>
            <tr><th>ИНН / КПП</th><td><xsl:value-of select="СвНП/НПЮЛ/@ИННЮЛ|СвНП/НПФЛ/@ИННФЛ"/> / <xsl:value-of select="СвНП/НПЮЛ/@КПП"/></td></tr>
            <tr><th>Налоговый орган</th><td><xsl:value-of select="@КодНО"/></td></tr>
            <tr><th>Период / год / номер корректировки</th><td><xsl:value-of select="@Период"/> / <xsl:value-of select="@ОтчетГод"/> / <xsl:value-of select="@НомКорр"/></td></tr>
            <tr><th>Подписант</th><td><xsl:value-of select="concat(Подписант/ФИО/@Фамилия, ' ', Подписант/ФИО/@Имя, ' ', Подписант/ФИО/@Отчество)"/></td></tr>
          </table>
          <xsl:apply-templates select="*[not(self::СвНП) and not(self::Подписант)]"/>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
  <xsl:template match="*">
    <ul>
      <li><b><xsl:value-of select="local-name()"/></b>
        <xsl:for-each select="@*"><xsl:text> </xsl:text><xsl:value-of select="local-name()"/>: <xsl:value-of select="."/>;</xsl:for-each>
        <xsl:apply-templates select="*"/>
      </li>
    </ul>
  </xsl:template>
</xsl:stylesheet>
