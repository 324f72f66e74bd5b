<?xml version="1.0" encoding="utf-8"?>
<!-- Shows the list of temporary and preliminary notices in force (tenp.xml), dated by its this_date. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />
  <xsl:template match="/*">
    <html>
      <head><title>T &amp; P notices in force</title></head>
      <body>
        <h2>Temporary and preliminary notices in force on <xsl:value-of select="@this_date" /></h2>
        <xsl:if test="not(*)"><p>No notices in force.</p></xsl:if>
        <table>
          <xsl:for-each select="*">
            <tr>
              <td><xsl:value-of select="@number" /><xsl:value-of select="@notice" /></td>
              <td><xsl:value-of select="@chart" /><xsl:value-of select="@publication" /></td>
              <td><xsl:value-of select="." /></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
