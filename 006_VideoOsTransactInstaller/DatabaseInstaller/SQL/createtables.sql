-- Tables of the product's database (schema dbo, created by createfunctions.sql).

-- Registered provider plug-ins.
CREATE TABLE dbo.providers (
    id uuid NOT NULL CONSTRAINT PK_PROVIDERS PRIMARY KEY,
    classfullname text,
    name text,
    description text
);

-- System-wide settings, e.g. DaysToKeepTransactions.
CREATE TABLE dbo.system_properties (
    propertyname text NOT NULL CONSTRAINT PK_SYSTEMPROPERTIES PRIMARY KEY,
    propertyvalue text
);

-- Source configurations of a provider and their settings.
CREATE TABLE dbo.source_configurations (
    id uuid NOT NULL CONSTRAINT PK_Configurations PRIMARY KEY,
    providerid uuid NOT NULL,
    name text
);

CREATE TABLE dbo.source_config_details (
    id serial CONSTRAINT PK_CONFIGURATIONDETAILS PRIMARY KEY,
    configurationid uuid NOT NULL CONSTRAINT FK_CONFIGURATIONDETAILS_CONFIGURATIONS
        REFERENCES dbo.source_configurations (id) ON DELETE CASCADE ON UPDATE CASCADE,
    propertyname text NOT NULL,
    propertyvalue text
);
CREATE INDEX IX_CONFIGURATIONDETAILS_alt ON dbo.source_config_details (configurationid, propertyname);

-- Event groups (event configurations), events and the events of each group.
CREATE TABLE dbo.event_configurations (
    id uuid NOT NULL CONSTRAINT PK_EVENT_CONFIGURATIONS PRIMARY KEY,
    name text,
    host text,
    port integer NOT NULL DEFAULT 0,
    commtype text,
    combinationdefinition text,
    combinationstring text
);

CREATE TABLE dbo.events (
    id uuid NOT NULL CONSTRAINT PK_EVENTS PRIMARY KEY,
    name text,
    searchstring text,
    searchtype text,
    eventstring text,
    casesensitive boolean NOT NULL DEFAULT false
);

CREATE TABLE dbo.event_config_map (
    configurationid uuid NOT NULL REFERENCES dbo.event_configurations (id) ON DELETE CASCADE,
    eventid uuid NOT NULL REFERENCES dbo.events (id) ON DELETE CASCADE,
    CONSTRAINT PK_EVENT_CONFIG_MAP PRIMARY KEY (configurationid, eventid)
);

-- Sources (cash registers and other inputs); comid is the integer id that COM clients use.
CREATE TABLE dbo.sources (
    id uuid NOT NULL CONSTRAINT PK_SOURCES PRIMARY KEY,
    comid serial CONSTRAINT IX_SOURCES_COMID UNIQUE,
    providerid uuid NOT NULL,
    name text NOT NULL CONSTRAINT IX_SOURCES_Name UNIQUE,
    configurationid uuid CONSTRAINT FK_SOURCES_CONFIGURATIONS
        REFERENCES dbo.source_configurations (id) ON DELETE SET NULL,
    daystokeeptransactions integer NOT NULL DEFAULT 7,
    startonstartup boolean NOT NULL DEFAULT true,
    eventconfigurationid uuid CONSTRAINT FK_SOURCES_EVENT_CONFIGURATIONS
        REFERENCES dbo.event_configurations (id) ON DELETE SET NULL
);

CREATE TABLE dbo.source_properties (
    sourceid uuid NOT NULL CONSTRAINT FK_SOURCE_PROPERTIES_SOURCES
        REFERENCES dbo.sources (id) ON DELETE CASCADE ON UPDATE CASCADE,
    propertyname text NOT NULL,
    propertyvalue text,
    CONSTRAINT PK_SOURCEPROPERTIES PRIMARY KEY (sourceid, propertyname)
);

CREATE TABLE dbo.source_event_groups (
    sourceid uuid NOT NULL REFERENCES dbo.sources (id) ON DELETE CASCADE,
    eventgroupid uuid NOT NULL REFERENCES dbo.event_configurations (id) ON DELETE CASCADE,
    CONSTRAINT PK_SOURCE_EVENT_GROUPS PRIMARY KEY (sourceid, eventgroupid)
);

-- Transactions (receipts) and their lines; times are UTC.
CREATE TABLE dbo.transactions (
    id serial CONSTRAINT PK_TRANSACTIONS PRIMARY KEY,
    sourceid uuid NOT NULL CONSTRAINT FK_TRANSACTIONS_SOURCES
        REFERENCES dbo.sources (id) ON DELETE CASCADE ON UPDATE CASCADE,
    starttime timestamp NOT NULL,
    completed boolean NOT NULL DEFAULT false
);
CREATE INDEX IX_TRANSACTIONS_SourceId_StartTime ON dbo.transactions (sourceid, starttime);

CREATE TABLE dbo.transaction_lines (
    id serial CONSTRAINT PK_TRANSACTION_LINES PRIMARY KEY,
    sourceid uuid NOT NULL CONSTRAINT FK_TRANSACTION_LINES_SOURCES REFERENCES dbo.sources (id),
    transactionid integer NOT NULL,
    linenumber integer NOT NULL,
    linetime timestamp NOT NULL,
    linetype text NOT NULL,
    receipttext text,
    CONSTRAINT IX_TRANSACTION_LINES_Main UNIQUE (sourceid, linetime, id)
);
CREATE INDEX IX_TRANSACTION_LINES_secondary ON dbo.transaction_lines (sourceid, id);
CREATE INDEX IX_TRANSACTION_LINES_TransactionId ON dbo.transaction_lines (transactionid);

-- Master servers that this server reports to.
CREATE TABLE dbo.masters (
    name text,
    host text NOT NULL,
    port integer NOT NULL,
    protocol text,
    outsidehost text,
    outsideport integer,
    CONSTRAINT PK_MASTERS PRIMARY KEY (host, port)
);
