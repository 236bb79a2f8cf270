-- Polls module schema. Statements are separated by semicolons and run in order.
-- Ids are Guid text, dates are UTC ISO 8601 text ("o" format), so they sort as text.
CREATE TABLE IF NOT EXISTS polls_Polls (
    ID TEXT NOT NULL PRIMARY KEY,
    Application TEXT NOT NULL,
    Title TEXT,
    Owner TEXT,
    CreationDate TEXT NOT NULL,
    VoterNumber INTEGER NOT NULL DEFAULT 0,
    ResultsViews INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS polls_Questions (
    ID TEXT NOT NULL PRIMARY KEY,
    Application TEXT NOT NULL,
    PollID TEXT NOT NULL,
    Text TEXT,
    SortOrder INTEGER NOT NULL DEFAULT 0,
    Layout INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS polls_Answers (
    ID TEXT NOT NULL PRIMARY KEY,
    Application TEXT NOT NULL,
    PollID TEXT NOT NULL,
    QuestionID TEXT NOT NULL,
    Text TEXT,
    SortOrder INTEGER NOT NULL DEFAULT 0,
    ChartColor INTEGER NOT NULL DEFAULT 0,
    VoteCount INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS polls_IpAddresses (
    ID TEXT NOT NULL PRIMARY KEY,
    Application TEXT NOT NULL,
    PollID TEXT NOT NULL,
    Address TEXT,
    VoteDate TEXT NOT NULL
);

CREATE TABLE IF NOT EXISTS polls_Variables (
    Application TEXT NOT NULL,
    Name TEXT NOT NULL,
    Value TEXT,
    PRIMARY KEY (Application, Name)
);

CREATE INDEX IF NOT EXISTS IX_polls_Questions_PollID ON polls_Questions (PollID);
CREATE INDEX IF NOT EXISTS IX_polls_Answers_PollID ON polls_Answers (PollID);
CREATE INDEX IF NOT EXISTS IX_polls_IpAddresses_PollID ON polls_IpAddresses (PollID, Address)
