-- The web database as the stand-in seeds it: the host's tables that the migration tool reads and
-- fills, an unactivated licence, the version, one facility and one user already present.
CREATE TABLE [DatabaseVersion] ([Version] [varchar](20) NOT NULL);
CREATE TABLE [CustomerValidation] ([ID] [int] IDENTITY(1,1), [Status] [varchar](100) NULL, [FullLicenceKey] [varchar](100) NULL);
CREATE TABLE [Facility] ([ID] [int] IDENTITY(1,1), [FacilityName] [varchar](100) NOT NULL, [IsDeleted] [bit] NOT NULL);
CREATE TABLE [Users] ([ID] [int] IDENTITY(1,1), [UserLogin] [varchar](50) NULL, [Password] [varchar](200) NULL, [IsDeleted] [bit] NOT NULL);
CREATE TABLE [FacilityUser] ([ID] [int] IDENTITY(1,1), [FacilityID] [int] NOT NULL, [UserID] [int] NOT NULL);

INSERT INTO [DatabaseVersion] ([Version]) VALUES ('1.5.0.0');
INSERT INTO [CustomerValidation] ([Status], [FullLicenceKey]) VALUES ('Trial', NULL);
INSERT INTO [Facility] ([FacilityName], [IsDeleted]) VALUES ('West_Campus', 0);
INSERT INTO [Users] ([UserLogin], [Password], [IsDeleted]) VALUES ('admin', NULL, 0);
INSERT INTO [FacilityUser] ([FacilityID], [UserID]) VALUES (1, 1);
