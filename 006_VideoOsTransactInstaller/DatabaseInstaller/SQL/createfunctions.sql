-- Functions of the product's database. The first script run inside the new database,
-- so it also creates the schema dbo that every other object lives in.
CREATE SCHEMA IF NOT EXISTS dbo;

GO
-- Registration status of a provider, as TransactProviderRegistrationStatus:
-- 0 not registered, 1 registered and up to date, 2 registered with other class, name or description.
-- Missing values come as empty strings, so stored NULLs compare as empty strings too.
CREATE OR REPLACE FUNCTION dbo.CheckProviderRegistration(id text, classfullname text, name text, description text)
RETURNS integer
LANGUAGE plpgsql
AS $$
DECLARE
    p record;
BEGIN
    SELECT * INTO p FROM dbo.providers WHERE providers.id = $1::uuid;
    IF NOT FOUND THEN
        RETURN 0;
    END IF;
    IF coalesce(p.classfullname, '') = coalesce($2, '')
       AND coalesce(p.name, '') = coalesce($3, '')
       AND coalesce(p.description, '') = coalesce($4, '') THEN
        RETURN 1;
    END IF;
    RETURN 2;
END
$$;
