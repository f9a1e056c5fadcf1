<?xml version="1.0" encoding="UTF-8"?>
<!-- Shows the XmlDump of a GARRALIA270 as a page: the device, then each tree node with the tables of its measurements -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="UTF-8"/>
  <xsl:template match="/XmlDump">
    <html>
      <head>
        <title>Measurement report</title>
        [GARRALIAStyle]
      </head>
      <body>
        <img src="[GARRALIALogo]" alt="GARRALIA"/>
        <h1>Measurement report</h1>
        <p>Instrument: <xsl:value-of select="DeviceInformation/instrumentSerial"/> - Report date: <xsl:value-of select="DeviceInformation/reportDate"/></p>
        <xsl:apply-templates select="TreeNode"/>
      </body>
    </html>
  </xsl:template>
  <xsl:template match="TreeNode">
    <h2><xsl:value-of select="name"/></h2>
    <xsl:for-each select="MeasurementNodes/MeasurementNode">
      <h3><xsl:value-of select="name"/></h3>
      <xsl:for-each select="*[*]">
        <table>
          <tr><xsl:for-each select="*[1]/*"><th><xsl:value-of select="name()"/></th></xsl:for-each></tr>
          <xsl:for-each select="*">
            <tr><xsl:for-each select="*"><td><xsl:value-of select="."/></td></xsl:for-each></tr>
          </xsl:for-each>
        </table>
      </xsl:for-each>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
