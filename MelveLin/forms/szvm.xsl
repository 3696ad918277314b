<?xml version="1.0" encoding="UTF-8"?>
<!-- Просмотр отчёта СЗВ-М в самом простом виде: каждый элемент отчёта с его текстом.
     Имя берёт PfrSvedEditPlugin.getPfrDocXsltTemplateName из ref/PfrDocXsltTemplates.txt; сборка кладёт его в bin/forms. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:output method="html" encoding="UTF-8" indent="yes"/>
	<xsl:template match="/">
		<html>
			<head><title>Сведения о застрахованных лицах (СЗВ-М)</title></head>
			<body style="font-family: sans-serif; font-size: 10pt">
				<h3>Сведения о застрахованных лицах (СЗВ-М)</h3>
				<xsl:apply-templates select="*"/>
			</body>
		</html>
	</xsl:template>
	<xsl:template match="*">
		<div style="margin-left: 1em">
			<b><xsl:value-of select="local-name()"/></b>
			<xsl:if test="not(*)">: <xsl:value-of select="."/></xsl:if>
			<xsl:apply-templates select="*"/>
		</div>
	</xsl:template>
</xsl:stylesheet>
