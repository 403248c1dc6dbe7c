-- Master servers table, for a database updated from an earlier version (createtables.sql holds it too).
CREATE TABLE IF NOT EXISTS dbo.masters (
    name text,
    host text NOT NULL,
    port integer NOT NULL,
    protocol text,
    outsidehost text,
    outsideport integer,
    CONSTRAINT PK_MASTERS PRIMARY KEY (host, port)
);
