-- Drops the table of the GenericXml plug-in.
DROP TABLE IF EXISTS dbo.GenericXmlInfo;
