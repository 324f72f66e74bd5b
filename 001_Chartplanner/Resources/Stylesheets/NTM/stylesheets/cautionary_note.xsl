<?xml version="1.0" encoding="utf-8"?>
<!-- Shows cautionary notes: one note file, or the notes merged for printing (root "notes").
     A note with magentaNote="yes" is printed in magenta, as on the chart. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />
  <xsl:template match="/">
    <html>
      <head><title>Cautionary notes</title></head>
      <body>
        <xsl:choose>
          <xsl:when test="notes"><xsl:apply-templates select="notes/*" /></xsl:when>
          <xsl:otherwise><xsl:apply-templates select="*" /></xsl:otherwise>
        </xsl:choose>
      </body>
    </html>
  </xsl:template>
  <xsl:template match="*">
    <div>
      <xsl:if test="@magentaNote = &apos;yes&apos;">
        <xsl:attribute name="style">color: #FF00FF;</xsl:attribute>
      </xsl:if>
      <xsl:if test="@title"><h3><xsl:value-of select="@title" /></h3></xsl:if>
      <xsl:for-each select="text()|*"><p><xsl:value-of select="normalize-space(.)" /></p></xsl:for-each>
    </div>
    <hr />
  </xsl:template>
</xsl:stylesheet>
