<?xml version="1.0" encoding="utf-8"?>
<!-- Просмотр запроса на информационное обслуживание (ИОН, КНД 1166101, формат 5.04): налогоплательщик,
     налоговый орган, услуга и ее параметры, подписант -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="windows-1251" indent="yes"/>
  <xsl:template match="/">
    <html>
      <head><title><xsl:value-of select="Файл/@ИдФайл"/></title>
        <style>body{font-family:Arial;font-size:10pt} table{border-collapse:collapse} td,th{border:1px solid #999;padding:2px 6px;text-align:left}</style>
      </head>
      <body>
        <xsl:for-each select="Файл/Документ">
          <h3>Запрос на информационное обслуживание (КНД <xsl:value-of select="@КНД"/>) от <xsl:value-of select="@ДатаДок"/></h3>
          <table>
            <tr><th>Налогоплательщик</th><td><xsl:value-of select="СвНП/НПЮЛ/@НаимОрг"/>
              <xsl:value-of select="concat(СвНП/НПФЛ/ФИО/@Фамилия, ' ', СвНП/НПФЛ/ФИО/@Имя, ' ', СвНП/НПФЛ/ФИО/@Отчество)"/></td></tr>
            <tr><th>ИНН / КПП</th><td><xsl:value-of select="СвНП/НПЮЛ/@ИННЮЛ|СвНП/НПФЛ/@ИННФЛ"/> / <xsl:value-of select="СвНП/НПЮЛ/@КПП"/></td></tr>
            <tr><th>Налоговый орган</th><td><xsl:value-of select="ЗапрИнфУсл/@ИФНС"/></td></tr>
            <tr><th>Код запроса / формат ответа</th><td><xsl:value-of select="ЗапрИнфУсл/@КодЗапр"/> / <xsl:value-of select="ЗапрИнфУсл/@ФормОтв"/></td></tr>
            <xsl:for-each select="ЗапрИнфУсл/*">
              <tr><th><xsl:value-of select="local-name()"/></th>
                <td><xsl:for-each select=".//@*"><xsl:value-of select="local-name()"/>: <xsl:value-of select="."/>; </xsl:for-each></td></tr>
            </xsl:for-each>
            <tr><th>Подписант</th><td><xsl:value-of select="concat(Подписант/ФИО/@Фамилия, ' ', Подписант/ФИО/@Имя, ' ', Подписант/ФИО/@Отчество)"/></td></tr>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
