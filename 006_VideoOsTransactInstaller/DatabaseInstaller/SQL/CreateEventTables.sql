-- Event tables, for a database updated from an earlier version (createtables.sql holds them too).
CREATE TABLE IF NOT EXISTS dbo.event_configurations (
    id uuid NOT NULL CONSTRAINT PK_EVENT_CONFIGURATIONS PRIMARY KEY,
    name text,
    host text,
    port integer NOT NULL DEFAULT 0,
    commtype text,
    combinationdefinition text,
    combinationstring text
);

CREATE TABLE IF NOT EXISTS dbo.events (
    id uuid NOT NULL CONSTRAINT PK_EVENTS PRIMARY KEY,
    name text,
    searchstring text,
    searchtype text,
    eventstring text,
    casesensitive boolean NOT NULL DEFAULT false
);

CREATE TABLE IF NOT EXISTS dbo.event_config_map (
    configurationid uuid NOT NULL REFERENCES dbo.event_configurations (id) ON DELETE CASCADE,
    eventid uuid NOT NULL REFERENCES dbo.events (id) ON DELETE CASCADE,
    CONSTRAINT PK_EVENT_CONFIG_MAP PRIMARY KEY (configurationid, eventid)
);

CREATE TABLE IF NOT EXISTS dbo.source_event_groups (
    sourceid uuid NOT NULL REFERENCES dbo.sources (id) ON DELETE CASCADE,
    eventgroupid uuid NOT NULL REFERENCES dbo.event_configurations (id) ON DELETE CASCADE,
    CONSTRAINT PK_SOURCE_EVENT_GROUPS PRIMARY KEY (sourceid, eventgroupid)
);
