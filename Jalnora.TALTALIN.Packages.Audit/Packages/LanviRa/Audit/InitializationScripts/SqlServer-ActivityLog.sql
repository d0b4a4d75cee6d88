-- Activity log initialization for SQL Server: the activity log entry table K2BTLogEnt.
USE [<<dbname>>]
//
IF '<<analyzerSchema>>' <> '' AND SCHEMA_ID('<<analyzerSchema>>') IS NULL EXEC('CREATE SCHEMA [<<analyzerSchema>>]')
//
IF OBJECT_ID('<<analyzerSchema>>.k2btlogent', 'U') IS NULL CREATE TABLE <<analyzerSchema>>.k2btlogent (
	LogEntId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
	LogEntDateTime DATETIME2,
	LogEntType SMALLINT,
	LogEntClass SMALLINT,
	LogEntLevel SMALLINT,
	LogEntPgmName VARCHAR(128),
	LogEntUserName VARCHAR(100),
	LogEntRequestAddress VARCHAR(100),
	LogEntProperties NVARCHAR(MAX)
)
//
