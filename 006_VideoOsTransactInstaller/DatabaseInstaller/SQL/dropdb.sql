-- Drops the product's database, closing any connection still open to it.
-- Runs in the server's own database (master).
DROP DATABASE IF EXISTS VideoOS_Transact WITH (FORCE);
