<?xml version="1.0" encoding="UTF-8"?>
<!-- Просмотр документа в самом простом виде: каждый элемент документа с его атрибутами и текстом.
     Его берёт XsltDocTransformer (Courier.NET.GUI) для документа без своего шаблона (письмо СФР (ПФР) и др.);
     сборка кладёт его в bin/forms и под именами, которые спрашивают просмотры СФР (ПФР) и ФНС (списки PfrView и FnsView в MelveLin.csproj). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:output method="html" encoding="UTF-8" indent="yes"/>
	<xsl:template match="/">
		<html>
			<head><title>Документ</title></head>
			<body style="font-family: sans-serif; font-size: 10pt">
				<xsl:apply-templates select="*"/>
			</body>
		</html>
	</xsl:template>
	<xsl:template match="*">
		<div style="margin-left: 1em">
			<b><xsl:value-of select="local-name()"/></b>
			<xsl:for-each select="@*"><xsl:text> </xsl:text><xsl:value-of select="local-name()"/>="<xsl:value-of select="."/>"</xsl:for-each>
			<xsl:if test="not(*)">: <xsl:value-of select="."/></xsl:if>
			<xsl:apply-templates select="*"/>
		</div>
	</xsl:template>
</xsl:stylesheet>
