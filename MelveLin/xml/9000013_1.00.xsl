<?xml version="1.0" encoding="utf-8"?>
<!-- Просмотр протоколов и отчетов Сверки (КНД 9000006, 9000011, 9000012, 9000013): сведения об участниках,
     реквизиты протокола и его строки (элементы с атрибутами и текстом) таблицей -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="windows-1251" indent="yes"/>
  <xsl:template match="/">
    <html>
      <head><title><xsl:value-of select="Файл/@ИдФайл"/></title>
        <style>body{font-family:Arial;font-size:10pt} table{border-collapse:collapse} td,th{border:1px solid #999;padding:2px 6px;text-align:left;vertical-align:top}</style>
      </head>
      <body>
        <xsl:for-each select="Файл/Документ">
          <h3><xsl:value-of select="local-name(*[last()])"/> (КНД <xsl:value-of select="@КНД"/>) от <xsl:value-of select="@ДатаДок"/></h3>
          <xsl:for-each select="СведОтпр|СведПолуч|СведПокуп|СведПрод">
            <p><b><xsl:value-of select="local-name()"/>:</b>
              <xsl:for-each select=".//@*"> <xsl:value-of select="local-name()"/>=<xsl:value-of select="."/>;</xsl:for-each></p>
          </xsl:for-each>
          <xsl:apply-templates select="*[last()]"/>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
  <xsl:template match="*">
    <table>
      <xsl:for-each select="@*"><tr><th><xsl:value-of select="local-name()"/></th><td><xsl:value-of select="."/></td></tr></xsl:for-each>
    </table>
    <xsl:if test="*">
      <ul>
        <xsl:for-each select="*">
          <li><b><xsl:value-of select="local-name()"/></b>
            <xsl:for-each select="@*"> <xsl:value-of select="local-name()"/>=<xsl:value-of select="."/>;</xsl:for-each>
            <xsl:if test="text()"> <xsl:value-of select="text()"/></xsl:if>
            <xsl:if test="*"><xsl:apply-templates select="."/></xsl:if>
          </li>
        </xsl:for-each>
      </ul>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
