<?xml version="1.0" encoding="utf-8"?>
<!-- Просмотр книги покупок или продаж (раздел 8 или 9 декларации по НДС, КНД 1151001, индекс 0000080 или 0000090),
     как ее показывает Сверка: итоги книги и ее строки (по строке - атрибуты строки и вложенных элементов) таблицей -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="windows-1251" indent="yes"/>
  <xsl:template match="/">
    <html>
      <head><title><xsl:value-of select="Файл/@ИдФайл"/></title>
        <style>body{font-family:Arial;font-size:10pt} table{border-collapse:collapse} td,th{border:1px solid #999;padding:2px 6px;text-align:left;vertical-align:top}</style>
      </head>
      <body>
        <xsl:for-each select="Файл/Документ/*">
          <h3><xsl:value-of select="local-name()"/> (файл <xsl:value-of select="/Файл/@ИдФайл"/>, индекс <xsl:value-of select="../@Индекс"/>, номер корректировки <xsl:value-of select="../@НомКорр"/>)</h3>
          <p><xsl:for-each select="@*"><xsl:value-of select="local-name()"/>: <xsl:value-of select="."/>; </xsl:for-each></p>
          <table>
            <xsl:for-each select="*">
              <tr>
                <th><xsl:value-of select="local-name()"/></th>
                <xsl:for-each select="@*"><td><xsl:value-of select="local-name()"/>: <xsl:value-of select="."/></td></xsl:for-each>
                <xsl:for-each select=".//*">
                  <td><xsl:value-of select="local-name()"/><xsl:if test="normalize-space(text())">: <xsl:value-of select="normalize-space(text())"/></xsl:if>
                    <xsl:for-each select="@*"><xsl:text> </xsl:text><xsl:value-of select="local-name()"/>=<xsl:value-of select="."/></xsl:for-each></td>
                </xsl:for-each>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
