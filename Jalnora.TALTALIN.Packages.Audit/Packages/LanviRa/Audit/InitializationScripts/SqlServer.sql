-- Audit initialization for SQL Server: the audit log table and the context-info parser the triggers use.
USE [<<dbname>>]
//
IF '<<analyzerSchema>>' <> '' AND SCHEMA_ID('<<analyzerSchema>>') IS NULL EXEC('CREATE SCHEMA [<<analyzerSchema>>]')
//
CREATE TABLE <<analyzerSchema>>.aload (
	ALId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
	ALDateTime DATETIME2,
	ALApplicationUser VARCHAR(100),
	ALCAPPWS VARCHAR(100),
	ALTenant VARCHAR(100),
	ALDBMSUser VARCHAR(100),
	ALOperation VARCHAR(3),
	ALEntity VARCHAR(100),
	ALTable VARCHAR(100),
	ALValue NVARCHAR(MAX),
	ALUTLID BIGINT
)
//
CREATE PROCEDURE [dbo].[K2BParseContextInfo] @userName VARCHAR(60) OUTPUT, @ip VARCHAR(60) OUTPUT, @tenant VARCHAR(60) OUTPUT
AS
BEGIN
	DECLARE @ctx VARCHAR(140) = CAST(CONTEXT_INFO() AS VARCHAR(128));
	DECLARE @p INT = CHARINDEX(CHAR(0), @ctx COLLATE Latin1_General_BIN);
	IF @p > 0 SET @ctx = LEFT(@ctx, @p - 1);
	SET @ctx = ISNULL(@ctx, '') + ';;;';
	SET @p = CHARINDEX(';', @ctx);
	SET @userName = NULLIF(LEFT(@ctx, @p - 1), '');
	SET @ctx = STUFF(@ctx, 1, @p, '');
	SET @p = CHARINDEX(';', @ctx);
	SET @ip = NULLIF(LEFT(@ctx, @p - 1), '');
	SET @ctx = STUFF(@ctx, 1, @p, '');
	SET @p = CHARINDEX(';', @ctx);
	SET @tenant = NULLIF(LEFT(@ctx, @p - 1), '');
END
//
