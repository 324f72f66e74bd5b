-- The schema of the seed catalog database Chartplanner.sqlite, which ships beside the executable
-- and is copied into the data folder when none is there (BuildDefaultStorageDirectory).
-- It is in the state before the migrations (Manager/DatabaseManager/Migration): CpSettings has no
-- LastExecutedDatabaseMigration yet, so Migration1 and Migration2 run at the first start.
-- Make the .sqlite from it with:  sqlite3 Chartplanner.sqlite < Chartplanner.sql

PRAGMA page_size = 1024;

CREATE TABLE CpSettings (
    Id integer PRIMARY KEY AUTOINCREMENT,
    EncType nvarchar(10) NULL,
    LastUpdate datetime NULL
);
-- One row; EncType stays empty until the user picks a catalog supplier ('AVCS' or 'Primar').
INSERT INTO CpSettings (EncType, LastUpdate) VALUES (NULL, NULL);

CREATE TABLE Publication (
    Id integer PRIMARY KEY AUTOINCREMENT,
    Publication nvarchar(20) NOT NULL DEFAULT (''),
    Type nvarchar(10) NOT NULL,
    Edition nvarchar(255) NULL,
    Description nvarchar(255) NULL,
    ScaleOrUsageBand nvarchar(50) NULL,
    Layer nvarchar(50) NULL,
    Coverage blob NULL,
    Cancelled bit NOT NULL DEFAULT (0)
);
CREATE INDEX idx_Publication_NameType ON Publication (Publication, Type);
CREATE INDEX [PublicationString] ON [Publication] ([Publication] ASC);

CREATE TABLE Part (
    Id integer PRIMARY KEY AUTOINCREMENT,
    Part nvarchar(20) NOT NULL DEFAULT (''),
    Edition nvarchar(255) NULL,
    Description nvarchar(255) NULL,
    ScaleOrUsageBand nvarchar(50) NULL,
    Layer nvarchar(50) NULL,
    Coverage blob NULL,
    PublicationId integer NOT NULL REFERENCES Publication (Id)
);
CREATE INDEX idx_Part_PublicationId ON Part (PublicationId);

CREATE TABLE PublicationReplacedBy (
    Id integer PRIMARY KEY AUTOINCREMENT,
    PublicationId integer NOT NULL REFERENCES Publication (Id),
    ReplacementPublication nvarchar(20) NOT NULL
);

CREATE TABLE NtmCorrection (
    Id integer PRIMARY KEY AUTOINCREMENT,
    Notice nvarchar(20) NOT NULL,
    Week int NOT NULL,
    Year int NOT NULL,
    Corrected bit NOT NULL DEFAULT (0),
    PublicationId integer NOT NULL REFERENCES Publication (Id),
    Inforce bit NOT NULL DEFAULT (1),
    CancelledWeek int NULL,
    CancelledYear int NULL,
    NtmCorrectionType int NOT NULL DEFAULT (0)
);
CREATE INDEX idx_NtmCorrection_PublicationId ON NtmCorrection (PublicationId);
CREATE INDEX idx_NtmCorrection_YearWeek ON NtmCorrection (Year, Week);

CREATE TABLE NtmCorrectionGraphic (
    Id integer PRIMARY KEY AUTOINCREMENT,
    NtmCorrectionId integer NOT NULL REFERENCES NtmCorrection (Id),
    Type nvarchar(20) NOT NULL,
    Url nvarchar(255) NULL
);

CREATE TABLE NtmOutfit (
    Id integer PRIMARY KEY AUTOINCREMENT,
    Name nvarchar(100) NOT NULL,
    IsActive bit NOT NULL DEFAULT (1)
);

CREATE TABLE NtmOutfitItem (
    NtmOutfitId integer NOT NULL REFERENCES NtmOutfit (Id),
    PublicationId integer NOT NULL REFERENCES Publication (Id),
    PRIMARY KEY (NtmOutfitId, PublicationId)
);

CREATE TABLE ContextualLayer (
    Id integer PRIMARY KEY AUTOINCREMENT,
    Guid nvarchar(40) NOT NULL,
    Name nvarchar(100) NULL,
    Description nvarchar(1000) NULL,
    MenuColor nvarchar(20) NULL,
    LayerLevel int NOT NULL DEFAULT (0),
    UseInRouteReport bit NOT NULL DEFAULT (0),
    ShowOnGlobe bit NOT NULL DEFAULT (0),
    ReportHeader nvarchar(1000) NULL,
    AuditDate datetime NOT NULL
);

CREATE TABLE ContextualLayerPart (
    Id integer PRIMARY KEY AUTOINCREMENT,
    ContextualLayerId integer NOT NULL REFERENCES ContextualLayer (Id),
    Guid nvarchar(40) NOT NULL,
    Name nvarchar(100) NULL,
    Description nvarchar(1000) NULL,
    ValidFrom datetime NOT NULL,
    ValidUntil datetime NOT NULL,
    Coverage blob NULL,
    MapColor nvarchar(20) NULL,
    ReportReplaceblePart nvarchar(1000) NULL,
    ReportText nvarchar(1000) NULL,
    AuditDate datetime NOT NULL
);

CREATE TABLE WmsLayer (
    Id integer PRIMARY KEY AUTOINCREMENT,
    Guid nvarchar(40) NOT NULL,
    Name nvarchar(100) NULL,
    Description nvarchar(1000) NULL,
    MenuColor nvarchar(20) NULL,
    LayerLevel int NOT NULL DEFAULT (0),
    AuditDate datetime NOT NULL,
    MaxZoomLevel int NOT NULL DEFAULT (0),
    MaxSimultaneausDownloads int NOT NULL DEFAULT (1),
    Url nvarchar(1000) NULL,
    BboxMaxS real NOT NULL DEFAULT (0),
    BboxMaxN real NOT NULL DEFAULT (0),
    BboxMaxE real NOT NULL DEFAULT (0),
    BboxMaxW real NOT NULL DEFAULT (0)
);

CREATE TABLE TSS (
    Id integer PRIMARY KEY AUTOINCREMENT,
    Geometry blob NULL
);

CREATE TABLE Port (
    Id integer PRIMARY KEY AUTOINCREMENT,
    Name nvarchar(100) NOT NULL,
    Region nvarchar(100) NULL,
    Latitude real NOT NULL,
    Longitude real NOT NULL,
    Size tinyint NOT NULL DEFAULT (0)
);
