-- Drops every procedure (function dbo.mst_sp_*) that createprocedures.sql creates, whatever its parameters.
DO $$
DECLARE
    f regprocedure;
BEGIN
    FOR f IN SELECT p.oid::regprocedure FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace
             WHERE n.nspname = 'dbo' AND p.proname LIKE 'mst\_sp\_%'
    LOOP
        EXECUTE 'DROP FUNCTION ' || f::text;
    END LOOP;
END
$$;
