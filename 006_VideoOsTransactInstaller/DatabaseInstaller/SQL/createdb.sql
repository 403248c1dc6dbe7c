-- Creates the product's database. Runs in the server's own database (master).
-- CREATE DATABASE must stand alone in its batch.
CREATE DATABASE VideoOS_Transact;

GO
-- Unqualified names in the code's SQL text (e.g. "UPDATE sources ...") find the tables in dbo.
ALTER DATABASE VideoOS_Transact SET search_path = dbo, public;
