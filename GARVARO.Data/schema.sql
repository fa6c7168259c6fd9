-- The GARVARO model's tables, as GARVAROModel.ssdl describes them (SQLite).
CREATE TABLE Scenarios (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Description nvarchar NOT NULL,
    Status nvarchar NOT NULL,
    ResultQuery nvarchar NOT NULL
);

CREATE TABLE Tasks (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Description nvarchar NOT NULL,
    Type nvarchar NOT NULL,
    Status nvarchar NOT NULL,
    StartTick integer NOT NULL,
    EndTick integer NOT NULL,
    OutputId nvarchar NOT NULL,
    Scenario_Id uniqueidentifier NULL REFERENCES Scenarios (Id)
);
