<?xml version="1.0" encoding="utf-8"?>
<!-- Shows a week's weekly.xml in the NtM tab: the week's attributes as title, then one row a notice. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />
  <xsl:template match="/*">
    <html>
      <head><title>Notices to Mariners</title></head>
      <body>
        <h2>Notices to Mariners<xsl:for-each select="@*"><xsl:text> </xsl:text><xsl:value-of select="." /></xsl:for-each></h2>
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
