-- Creates the table in which the GenericXml plug-in keeps the XML and data of each line it stores.
CREATE TABLE IF NOT EXISTS dbo.GenericXmlInfo (
    TransactionLineId integer NOT NULL CONSTRAINT PK_GenericXmlInfo PRIMARY KEY
        REFERENCES dbo.transaction_lines (id) ON DELETE CASCADE,
    Xml text,
    Data bytea
);
