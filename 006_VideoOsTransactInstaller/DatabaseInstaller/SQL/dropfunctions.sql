-- Drops the functions that createfunctions.sql creates.
DROP FUNCTION IF EXISTS dbo.CheckProviderRegistration(text, text, text, text);
