-- Procedures of the product's database, as functions dbo.mst_sp_* called with named parameters.
-- A function returning one column "rowcount" answers a non-query call with the rows it changed;
-- a RETURNS TABLE / SETOF function answers a fetch with its rows; any other answers a scalar call.
-- Bodies use $1, $2, ... for the parameters, as their names are also column names.

-- Providers

CREATE OR REPLACE FUNCTION dbo.mst_sp_InsertProvider(id uuid, classfullname text, name text, description text)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH i AS (INSERT INTO dbo.providers (id, classfullname, name, description) VALUES ($1, $2, $3, $4) RETURNING 1)
    SELECT count(*)::integer FROM i;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_UpdateProvider(id uuid, classfullname text, name text, description text)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH u AS (UPDATE dbo.providers SET classfullname = $2, name = $3, description = $4 WHERE providers.id = $1 RETURNING 1)
    SELECT count(*)::integer FROM u;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_FetchProviders()
RETURNS SETOF dbo.providers LANGUAGE sql AS $$
    SELECT * FROM dbo.providers ORDER BY name;
$$;

GO
-- Sources. The code sends a missing configuration / event configuration id as a NULL string,
-- so InsertSource and UpdateSource also take those two ids as text.

CREATE OR REPLACE FUNCTION dbo.mst_sp_InsertSource(sourceid uuid, providerid uuid, name text,
    configurationid uuid, eventconfigurationid uuid, daystokeeptransactions integer)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH i AS (
        INSERT INTO dbo.sources (id, providerid, name, configurationid, eventconfigurationid, daystokeeptransactions)
        VALUES ($1, $2, $3, $4, $5, $6) RETURNING 1)
    SELECT count(*)::integer FROM i;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_InsertSource(sourceid uuid, providerid uuid, name text,
    configurationid text, eventconfigurationid text, daystokeeptransactions integer)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    SELECT * FROM dbo.mst_sp_InsertSource($1, $2, $3, nullif($4, '')::uuid, nullif($5, '')::uuid, $6);
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_InsertSource(sourceid uuid, providerid uuid, name text,
    configurationid uuid, eventconfigurationid text, daystokeeptransactions integer)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    SELECT * FROM dbo.mst_sp_InsertSource($1, $2, $3, $4, nullif($5, '')::uuid, $6);
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_InsertSource(sourceid uuid, providerid uuid, name text,
    configurationid text, eventconfigurationid uuid, daystokeeptransactions integer)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    SELECT * FROM dbo.mst_sp_InsertSource($1, $2, $3, nullif($4, '')::uuid, $5, $6);
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_UpdateSource(id uuid, name text,
    configurationid uuid, eventconfigurationid uuid, daystokeeptransactions integer)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH u AS (
        UPDATE dbo.sources SET name = $2, configurationid = $3, eventconfigurationid = $4, daystokeeptransactions = $5
        WHERE sources.id = $1 RETURNING 1)
    SELECT count(*)::integer FROM u;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_UpdateSource(id uuid, name text,
    configurationid text, eventconfigurationid text, daystokeeptransactions integer)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    SELECT * FROM dbo.mst_sp_UpdateSource($1, $2, nullif($3, '')::uuid, nullif($4, '')::uuid, $5);
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_UpdateSource(id uuid, name text,
    configurationid uuid, eventconfigurationid text, daystokeeptransactions integer)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    SELECT * FROM dbo.mst_sp_UpdateSource($1, $2, $3, nullif($4, '')::uuid, $5);
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_UpdateSource(id uuid, name text,
    configurationid text, eventconfigurationid uuid, daystokeeptransactions integer)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    SELECT * FROM dbo.mst_sp_UpdateSource($1, $2, nullif($3, '')::uuid, $4, $5);
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_UpdateSourceStartup(id uuid, startonstartup boolean)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH u AS (UPDATE dbo.sources SET startonstartup = $2 WHERE sources.id = $1 RETURNING 1)
    SELECT count(*)::integer FROM u;
$$;

GO
-- Lines point at their source without cascading, so they go first; the rest cascades.
CREATE OR REPLACE FUNCTION dbo.mst_sp_DeleteSource(id uuid)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    DELETE FROM dbo.transaction_lines WHERE sourceid = $1;
    WITH d AS (DELETE FROM dbo.sources WHERE sources.id = $1 RETURNING 1)
    SELECT count(*)::integer FROM d;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_FetchSources()
RETURNS SETOF dbo.sources LANGUAGE sql AS $$
    SELECT * FROM dbo.sources ORDER BY comid;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_FetchSourceById(id uuid)
RETURNS SETOF dbo.sources LANGUAGE sql AS $$
    SELECT * FROM dbo.sources WHERE sources.id = $1;
$$;

GO
-- Event groups assigned to a source

CREATE OR REPLACE FUNCTION dbo.mst_sp_DeleteSourceEventGroups(sourceid uuid)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH d AS (DELETE FROM dbo.source_event_groups WHERE source_event_groups.sourceid = $1 RETURNING 1)
    SELECT count(*)::integer FROM d;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_InsertSourceEventGroup(sourceid uuid, eventgroupid uuid)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH i AS (INSERT INTO dbo.source_event_groups (sourceid, eventgroupid) VALUES ($1, $2)
               ON CONFLICT DO NOTHING RETURNING 1)
    SELECT count(*)::integer FROM i;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_GetSourceEventGroups(sourceid uuid)
RETURNS TABLE(eventgroupid uuid) LANGUAGE sql AS $$
    SELECT g.eventgroupid FROM dbo.source_event_groups g WHERE g.sourceid = $1;
$$;

GO
-- Source properties

CREATE OR REPLACE FUNCTION dbo.mst_sp_FetchSourceProperties(sourceid uuid)
RETURNS TABLE(propertyname text, propertyvalue text) LANGUAGE sql AS $$
    SELECT p.propertyname, coalesce(p.propertyvalue, '') FROM dbo.source_properties p
    WHERE p.sourceid = $1 ORDER BY p.propertyname;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_Insert_Source_Property(sourceid uuid, propertyname text, propertyvalue text)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH i AS (
        INSERT INTO dbo.source_properties (sourceid, propertyname, propertyvalue) VALUES ($1, $2, $3)
        ON CONFLICT (sourceid, propertyname) DO UPDATE SET propertyvalue = excluded.propertyvalue RETURNING 1)
    SELECT count(*)::integer FROM i;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_Delete_Source_Properties(sourceid uuid)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH d AS (DELETE FROM dbo.source_properties WHERE source_properties.sourceid = $1 RETURNING 1)
    SELECT count(*)::integer FROM d;
$$;

GO
-- System properties

CREATE OR REPLACE FUNCTION dbo.mst_sp_FetchSystemProperties()
RETURNS TABLE(propertyname text, propertyvalue text) LANGUAGE sql AS $$
    SELECT p.propertyname, coalesce(p.propertyvalue, '') FROM dbo.system_properties p ORDER BY p.propertyname;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_Insert_System_Property(propertyname text, propertyvalue text)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH i AS (
        INSERT INTO dbo.system_properties (propertyname, propertyvalue) VALUES ($1, $2)
        ON CONFLICT (propertyname) DO UPDATE SET propertyvalue = excluded.propertyvalue RETURNING 1)
    SELECT count(*)::integer FROM i;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_Delete_System_Properties()
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH d AS (DELETE FROM dbo.system_properties RETURNING 1)
    SELECT count(*)::integer FROM d;
$$;

GO
-- Source configurations and their details

CREATE OR REPLACE FUNCTION dbo.mst_sp_FetchSourceConfigurations(providerid uuid)
RETURNS TABLE(id uuid, name text) LANGUAGE sql AS $$
    SELECT c.id, c.name FROM dbo.source_configurations c WHERE c.providerid = $1 ORDER BY c.name;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_FetchSourceConfigDetails(configurationid uuid)
RETURNS TABLE(propertyname text, propertyvalue text) LANGUAGE sql AS $$
    SELECT d.propertyname, d.propertyvalue FROM dbo.source_config_details d WHERE d.configurationid = $1 ORDER BY d.id;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_InsertSource_Configuration(configurationid uuid, providerid uuid, name text)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH i AS (INSERT INTO dbo.source_configurations (id, providerid, name) VALUES ($1, $2, $3) RETURNING 1)
    SELECT count(*)::integer FROM i;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_UpdateSource_Configuration(id uuid, name text)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH u AS (UPDATE dbo.source_configurations SET name = $2 WHERE source_configurations.id = $1 RETURNING 1)
    SELECT count(*)::integer FROM u;
$$;

GO
-- Details cascade; sources that used the configuration keep no configuration.
CREATE OR REPLACE FUNCTION dbo.mst_sp_DeleteSource_Configuration(id uuid)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH d AS (DELETE FROM dbo.source_configurations WHERE source_configurations.id = $1 RETURNING 1)
    SELECT count(*)::integer FROM d;
$$;

GO
-- Copies a configuration with its details under a new name; answers the new id
-- (the empty id when there is no configuration to copy).
CREATE OR REPLACE FUNCTION dbo.mst_sp_Copy_Source_Configuration(oldid uuid, newname text)
RETURNS uuid LANGUAGE sql AS $$
    WITH n AS (
        INSERT INTO dbo.source_configurations (id, providerid, name)
        SELECT gen_random_uuid(), c.providerid, $2 FROM dbo.source_configurations c WHERE c.id = $1
        RETURNING id),
    d AS (
        INSERT INTO dbo.source_config_details (configurationid, propertyname, propertyvalue)
        SELECT n.id, s.propertyname, s.propertyvalue FROM n, dbo.source_config_details s
        WHERE s.configurationid = $1 ORDER BY s.id)
    SELECT coalesce((SELECT n.id FROM n), '00000000-0000-0000-0000-000000000000'::uuid);
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_Insert_Source_Config_Detail(configurationid uuid, propertyname text, propertyvalue text)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH i AS (INSERT INTO dbo.source_config_details (configurationid, propertyname, propertyvalue) VALUES ($1, $2, $3) RETURNING 1)
    SELECT count(*)::integer FROM i;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_Delete_Source_Config_Details(configurationid uuid)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH d AS (DELETE FROM dbo.source_config_details WHERE source_config_details.configurationid = $1 RETURNING 1)
    SELECT count(*)::integer FROM d;
$$;

GO
-- Masters. The port comes as text, as the connection data holds it.

CREATE OR REPLACE FUNCTION dbo.mst_sp_FetchMasters()
RETURNS SETOF dbo.masters LANGUAGE sql AS $$
    SELECT * FROM dbo.masters ORDER BY host, port;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_InsertMaster(name text, host text, port text, protocol text)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH i AS (
        INSERT INTO dbo.masters (name, host, port, protocol) VALUES ($1, $2, trim($3)::integer, $4)
        ON CONFLICT (host, port) DO UPDATE SET name = excluded.name, protocol = excluded.protocol RETURNING 1)
    SELECT count(*)::integer FROM i;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_DeleteMaster(host text, port text)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH d AS (DELETE FROM dbo.masters m WHERE m.host = $1 AND m.port = trim($2)::integer RETURNING 1)
    SELECT count(*)::integer FROM d;
$$;

GO
-- Events

CREATE OR REPLACE FUNCTION dbo.mst_sp_Fetch_Events()
RETURNS SETOF dbo.events LANGUAGE sql AS $$
    SELECT * FROM dbo.events ORDER BY name;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_Insert_Event(id uuid, name text, searchstring text, searchtype text,
    eventstring text, casesensitive boolean)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH i AS (
        INSERT INTO dbo.events (id, name, searchstring, searchtype, eventstring, casesensitive)
        VALUES ($1, $2, $3, $4, $5, $6) RETURNING 1)
    SELECT count(*)::integer FROM i;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_Update_Event(id uuid, name text, searchstring text, searchtype text,
    eventstring text, casesensitive boolean)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH u AS (
        UPDATE dbo.events SET name = $2, searchstring = $3, searchtype = $4, eventstring = $5, casesensitive = $6
        WHERE events.id = $1 RETURNING 1)
    SELECT count(*)::integer FROM u;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_Delete_Event(id uuid)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH d AS (DELETE FROM dbo.events WHERE events.id = $1 RETURNING 1)
    SELECT count(*)::integer FROM d;
$$;

GO
-- Event configurations (event groups) and their events

CREATE OR REPLACE FUNCTION dbo.mst_sp_Fetch_Event_Configurations()
RETURNS SETOF dbo.event_configurations LANGUAGE sql AS $$
    SELECT * FROM dbo.event_configurations ORDER BY name;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_Fetch_Events_For_Config(configurationid uuid)
RETURNS TABLE(id uuid) LANGUAGE sql AS $$
    SELECT m.eventid FROM dbo.event_config_map m WHERE m.configurationid = $1;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_Insert_Events_Configuration(id uuid, name text, host text, port integer,
    commtype text, combinationdefinition text, combinationstring text)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH i AS (
        INSERT INTO dbo.event_configurations (id, name, host, port, commtype, combinationdefinition, combinationstring)
        VALUES ($1, $2, $3, $4, $5, $6, $7) RETURNING 1)
    SELECT count(*)::integer FROM i;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_Update_Events_Configuration(id uuid, name text, host text, port integer,
    commtype text, combinationdefinition text, combinationstring text)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH u AS (
        UPDATE dbo.event_configurations SET name = $2, host = $3, port = $4, commtype = $5,
            combinationdefinition = $6, combinationstring = $7
        WHERE event_configurations.id = $1 RETURNING 1)
    SELECT count(*)::integer FROM u;
$$;

GO
-- Its event links and source assignments cascade; sources that named it keep none.
CREATE OR REPLACE FUNCTION dbo.mst_sp_Delete_Events_Configuration(id uuid)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH d AS (DELETE FROM dbo.event_configurations WHERE event_configurations.id = $1 RETURNING 1)
    SELECT count(*)::integer FROM d;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_Insert_Event_Config_Map(configurationid uuid, eventid uuid)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH i AS (INSERT INTO dbo.event_config_map (configurationid, eventid) VALUES ($1, $2)
               ON CONFLICT DO NOTHING RETURNING 1)
    SELECT count(*)::integer FROM i;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_Delete_Events_From_Config(configurationid uuid)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH d AS (DELETE FROM dbo.event_config_map WHERE event_config_map.configurationid = $1 RETURNING 1)
    SELECT count(*)::integer FROM d;
$$;

GO
-- Transactions and lines (times in UTC)

CREATE OR REPLACE FUNCTION dbo.mst_sp_InsertTransaction(sourceid uuid)
RETURNS integer LANGUAGE sql AS $$
    INSERT INTO dbo.transactions (sourceid, starttime) VALUES ($1, now() AT TIME ZONE 'utc') RETURNING id;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_InsertTransactionLine(sourceid uuid, transactionid integer, linenumber integer,
    linetime timestamp, linetype text, receipttext text)
RETURNS TABLE(newid integer, linetime timestamp) LANGUAGE sql AS $$
    INSERT INTO dbo.transaction_lines (sourceid, transactionid, linenumber, linetime, linetype, receipttext)
    VALUES ($1, $2, $3, $4, $5, $6) RETURNING id, transaction_lines.linetime;
$$;

GO
CREATE OR REPLACE FUNCTION dbo.mst_sp_SetCompletedTransaction(transactionid integer)
RETURNS TABLE(rowcount integer) LANGUAGE sql AS $$
    WITH u AS (UPDATE dbo.transactions SET completed = true WHERE transactions.id = $1 RETURNING 1)
    SELECT count(*)::integer FROM u;
$$;

GO
-- Lowest and highest line id and line time of a source, with the ids of its earliest and
-- latest line; no row when the source has no lines.
CREATE OR REPLACE FUNCTION dbo.mst_sp_GetSourceTopValues(sourceid uuid)
RETURNS TABLE(minid integer, earliestid integer, mintime timestamp, maxid integer, latetstid integer, maxtime timestamp)
LANGUAGE sql AS $$
    SELECT (SELECT min(l.id) FROM dbo.transaction_lines l WHERE l.sourceid = $1),
           (SELECT l.id FROM dbo.transaction_lines l WHERE l.sourceid = $1 ORDER BY l.linetime, l.id LIMIT 1),
           (SELECT min(l.linetime) FROM dbo.transaction_lines l WHERE l.sourceid = $1),
           (SELECT max(l.id) FROM dbo.transaction_lines l WHERE l.sourceid = $1),
           (SELECT l.id FROM dbo.transaction_lines l WHERE l.sourceid = $1 ORDER BY l.linetime DESC, l.id DESC LIMIT 1),
           (SELECT max(l.linetime) FROM dbo.transaction_lines l WHERE l.sourceid = $1)
    WHERE EXISTS (SELECT 1 FROM dbo.transaction_lines l WHERE l.sourceid = $1);
$$;

GO
-- Removes the oldest transactions (at most maxtransactions; no limit when not positive) that
-- started longer ago than their source keeps transactions, with their lines; answers how many.
-- A source keeping 0 days falls back on the system property DaysToKeepTransactions (else 7).
CREATE OR REPLACE FUNCTION dbo.mst_sp_RemoveOldTransactions(maxtransactions integer)
RETURNS integer LANGUAGE sql AS $$
    WITH k AS (
        SELECT coalesce((SELECT trim(p.propertyvalue)::integer FROM dbo.system_properties p
                         WHERE p.propertyname = 'DaysToKeepTransactions' AND p.propertyvalue ~ '^\s*[0-9]+\s*$'), 7) AS days),
    o AS (
        SELECT t.id FROM dbo.transactions t JOIN dbo.sources s ON s.id = t.sourceid CROSS JOIN k
        WHERE t.starttime < (now() AT TIME ZONE 'utc')
              - make_interval(days => CASE WHEN s.daystokeeptransactions > 0 THEN s.daystokeeptransactions ELSE k.days END)
        ORDER BY t.starttime, t.id
        LIMIT CASE WHEN $1 > 0 THEN $1 END),
    dl AS (DELETE FROM dbo.transaction_lines l USING o WHERE l.transactionid = o.id),
    d AS (DELETE FROM dbo.transactions t USING o WHERE t.id = o.id RETURNING 1)
    SELECT count(*)::integer FROM d;
$$;

GO
-- Reader: lines in a time range of at most maxtransactions transactions (no limit when not
-- positive), ordered by transaction and line number.
CREATE OR REPLACE FUNCTION dbo.mst_sp_FetchReceipts(sourceid uuid, fromtime timestamp, totime timestamp, maxtransactions integer)
RETURNS TABLE(transactionid integer, sourceid uuid, lineid integer, linenumber integer, linetime timestamp,
    linetype text, receipttext text)
LANGUAGE sql AS $$
    WITH t AS (
        SELECT l.transactionid, min(l.linetime) AS firsttime FROM dbo.transaction_lines l
        WHERE l.sourceid = $1 AND l.linetime BETWEEN $2 AND $3
        GROUP BY l.transactionid
        ORDER BY firsttime, l.transactionid
        LIMIT CASE WHEN $4 > 0 THEN $4 END)
    SELECT l.transactionid, l.sourceid, l.id, l.linenumber, l.linetime, l.linetype, l.receipttext
    FROM dbo.transaction_lines l JOIN t ON t.transactionid = l.transactionid
    WHERE l.sourceid = $1 AND l.linetime BETWEEN $2 AND $3
    ORDER BY t.firsttime, l.transactionid, l.linenumber, l.id;
$$;

GO
-- Reader: up to maxlines lines of a source from a time on (maxlines > 0, ascending), or
-- -maxlines lines up to that time (maxlines < 0, nearest first; the reader turns them round).
CREATE OR REPLACE FUNCTION dbo.mst_sp_FetchLinesFromTime(sourceid uuid, fromtime timestamp, maxlines integer)
RETURNS TABLE(transactionid integer, sourceid uuid, lineid integer, linenumber integer, linetime timestamp,
    linetype text, receipttext text)
LANGUAGE sql AS $$
    SELECT l.transactionid, l.sourceid, l.id, l.linenumber, l.linetime, l.linetype, l.receipttext
    FROM dbo.transaction_lines l
    WHERE l.sourceid = $1 AND CASE WHEN $3 >= 0 THEN l.linetime >= $2 ELSE l.linetime <= $2 END
    ORDER BY CASE WHEN $3 >= 0 THEN l.linetime END, CASE WHEN $3 >= 0 THEN l.id END,
             l.linetime DESC, l.id DESC
    LIMIT abs($3);
$$;

GO
-- Reader: up to maxlines lines of the same source after a line (maxlines > 0, ascending), or
-- -maxlines lines before it (maxlines < 0, nearest first).
CREATE OR REPLACE FUNCTION dbo.mst_sp_FetchLinesFromPosition(lineid integer, maxlines integer)
RETURNS TABLE(transactionid integer, sourceid uuid, lineid integer, linenumber integer, linetime timestamp,
    linetype text, receipttext text)
LANGUAGE sql AS $$
    SELECT l.transactionid, l.sourceid, l.id, l.linenumber, l.linetime, l.linetype, l.receipttext
    FROM dbo.transaction_lines l
    WHERE l.sourceid = (SELECT b.sourceid FROM dbo.transaction_lines b WHERE b.id = $1)
      AND CASE WHEN $2 >= 0 THEN l.id > $1 ELSE l.id < $1 END
    ORDER BY CASE WHEN $2 >= 0 THEN l.id ELSE -l.id END
    LIMIT abs($2);
$$;
