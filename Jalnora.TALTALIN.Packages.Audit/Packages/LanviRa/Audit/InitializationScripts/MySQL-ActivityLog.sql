-- Activity log initialization for MySQL: the activity log entry table K2BTLogEnt.
CREATE TABLE IF NOT EXISTS `<<dbname>>`.k2btlogent (
	LogEntId bigint NOT NULL AUTO_INCREMENT PRIMARY KEY,
	LogEntDateTime datetime(3),
	LogEntType smallint,
	LogEntClass smallint,
	LogEntLevel smallint,
	LogEntPgmName varchar(128),
	LogEntUserName varchar(100),
	LogEntRequestAddress varchar(100),
	LogEntProperties mediumtext
)
//
