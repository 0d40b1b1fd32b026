-- Part of the SQL Server stand-in: makes PostgreSQL take the SQL Server spellings that the pages send.
-- '+' joining text
create function tsql_concat(text, text) returns text language sql immutable as $$ select $1 || $2 $$;
create operator + (leftarg = text, rightarg = text, function = tsql_concat);
-- getdate(): the server's time
create function getdate() returns timestamp language sql stable as $$ select localtimestamp $$;
