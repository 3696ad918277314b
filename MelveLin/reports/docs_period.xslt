<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="windows-1251" indent="yes" />
  <xsl:template match="/ReportData">
    <html>
      <head>
        <meta http-equiv="Content-Type" content="text/html; charset=windows-1251" />
        <title>Документы за период</title>
        <style>body{font-family:Arial;font-size:12px} table{border-collapse:collapse} td,th{border:1px solid gray;padding:2px 4px}</style>
      </head>
      <body>
        <h2>Документы за период с <xsl:value-of select="Param[@Name='dateFrom']/@Value" /> по <xsl:value-of select="Param[@Name='dateTo']/@Value" /></h2>
        <xsl:choose>
          <xsl:when test="count(Row) = 0">
            <p id="empty"><b>За указанный период документов нет.</b></p>
          </xsl:when>
          <xsl:otherwise>
            <table>
              <tr><th>№</th><th>Тип</th><th>Файл</th><th>Описание</th><th>Отправитель</th><th>Получатель</th><th>Состояние</th><th>Создан</th><th>Отправлен</th></tr>
              <xsl:for-each select="Row">
                <tr>
                  <td><xsl:value-of select="position()" /></td>
                  <td><xsl:value-of select="@DOCTYPE" /><xsl:text> </xsl:text><xsl:value-of select="@DOCCODE" /></td>
                  <td><xsl:value-of select="@FILENAME" /></td>
                  <td><xsl:value-of select="@DESCRIPTION" /></td>
                  <td><xsl:value-of select="@SENDER" /></td>
                  <td><xsl:value-of select="@RECIPIENT" /></td>
                  <td><xsl:value-of select="@STATE" /></td>
                  <td><xsl:value-of select="@CREATED" /></td>
                  <td><xsl:value-of select="@TRANSFERRED" /></td>
                </tr>
              </xsl:for-each>
            </table>
            <p>Всего документов: <xsl:value-of select="count(Row)" /></p>
          </xsl:otherwise>
        </xsl:choose>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
