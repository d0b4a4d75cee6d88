-- Activity log initialization for PostgreSQL: the activity log entry table K2BTLogEnt.
DO $$ BEGIN IF '<<analyzerSchema>>' <> '' THEN EXECUTE 'CREATE SCHEMA IF NOT EXISTS <<analyzerSchema>>'; END IF; END $$
//
CREATE TABLE IF NOT EXISTS <<analyzerSchema>>.k2btlogent (
	LogEntId bigserial PRIMARY KEY,
	LogEntDateTime timestamp,
	LogEntType smallint,
	LogEntClass smallint,
	LogEntLevel smallint,
	LogEntPgmName varchar(128),
	LogEntUserName varchar(100),
	LogEntRequestAddress varchar(100),
	LogEntProperties text
)
//
