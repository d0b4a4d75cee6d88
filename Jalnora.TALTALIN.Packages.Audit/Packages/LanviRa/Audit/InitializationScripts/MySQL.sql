-- Audit initialization for MySQL: the audit log table the triggers insert into.
CREATE TABLE IF NOT EXISTS `<<dbname>>`.aload (
	ALId bigint NOT NULL AUTO_INCREMENT PRIMARY KEY,
	ALDateTime datetime(3),
	ALApplicationUser varchar(100),
	ALCAPPWS varchar(100),
	ALTenant varchar(100),
	ALDBMSUser varchar(100),
	ALOperation varchar(3),
	ALEntity varchar(100),
	ALTable varchar(100),
	ALValue mediumtext
)
//
