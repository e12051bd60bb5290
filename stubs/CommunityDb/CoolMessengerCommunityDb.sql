-- Stand-in for the CoolMessenger server's community database (users, groups, ranks), a host's
-- database that is not in this repository. Only the tables and columns that the CoolMessengerSqlCe4
-- community handler (009) reads, with types taken from how it reads and binds them.
--
-- How to create the database (tests and the start script do it the same way):
--   1. new SqlCeEngine("Data Source=<file>").CreateDatabase()
--   2. open a SqlCeConnection on the same string, split this file at every semicolon and run
--      each non-blank piece as one command (SQL CE runs one statement per command, so no comment
--      here may hold a semicolon).
-- Then insert the members, groups, ranks and relations. The handler's own rules:
--   CD_Group.K_GroupID_P is -1 for a top group and -100 for a top guest group.
--   A member with no CD_Relation row is not available and cannot sign in.
--   CD_Member.Passwd is the password itself, or Base64(SHA-256(UTF-8 password)) when
--   CD_Server.CryptType is 1. Gender 0 is a man. bSolar NULL or 1 means a solar birthday.

CREATE TABLE CD_Group (
    K_GroupID INT NOT NULL PRIMARY KEY,
    K_GroupID_P INT NOT NULL,
    GroupName NVARCHAR(100) NOT NULL,
    Position INT NOT NULL DEFAULT(0),
    IsGuestGroup TINYINT NOT NULL DEFAULT(0)
);

CREATE TABLE CD_Rank (
    K_RankID INT NOT NULL PRIMARY KEY,
    RankName NVARCHAR(100) NOT NULL
);

CREATE TABLE CD_Member (
    K_MemberID INT NOT NULL PRIMARY KEY,
    MemberID NVARCHAR(100) NOT NULL,
    MemberName NVARCHAR(100) NOT NULL,
    Description NVARCHAR(255) NULL,
    Passwd NVARCHAR(100) NOT NULL,
    bAdmin BIT NOT NULL DEFAULT(0),
    Gender BIT NOT NULL DEFAULT(0),
    IsGuestMember BIT NOT NULL DEFAULT(0),
    bSolar BIT NULL,
    BirthDay DATETIME NULL
);

CREATE UNIQUE INDEX UX_CD_Member_MemberID ON CD_Member (MemberID);

CREATE TABLE CD_Relation (
    K_GroupID INT NOT NULL,
    K_RankID INT NOT NULL,
    K_MemberID INT NOT NULL,
    PRIMARY KEY (K_GroupID, K_RankID, K_MemberID)
);

CREATE TABLE CD_Server (
    CryptType INT NULL
);
