-- Audit initialization for PostgreSQL: the audit log table the triggers insert into.
DO $$ BEGIN IF '<<analyzerSchema>>' <> '' THEN EXECUTE 'CREATE SCHEMA IF NOT EXISTS <<analyzerSchema>>'; END IF; END $$
//
CREATE TABLE IF NOT EXISTS <<analyzerSchema>>.aload (
	ALId bigserial PRIMARY KEY,
	ALDateTime timestamp,
	ALApplicationUser varchar(100),
	ALCAPPWS varchar(100),
	ALTenant varchar(100),
	ALDBMSUser varchar(100),
	ALOperation varchar(3),
	ALEntity varchar(100),
	ALTable varchar(100),
	ALValue text,
	ALUtlId bigint
)
//
