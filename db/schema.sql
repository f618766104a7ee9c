-- Service log: one row a call leg, written by DAL through the two procedures below.
CREATE TABLE IF NOT EXISTS ServiceLog (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    RequestUri VARCHAR(2048) NOT NULL,
    RequestMessage LONGTEXT,
    ResMessage LONGTEXT,
    CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DROP PROCEDURE IF EXISTS sp_TPA_InsertServiceLog;
DROP PROCEDURE IF EXISTS SP_UpdateLogs;

DELIMITER //
CREATE PROCEDURE sp_TPA_InsertServiceLog(IN RequestUri VARCHAR(2048), IN RequestMessage LONGTEXT)
BEGIN
    INSERT INTO ServiceLog (RequestUri, RequestMessage) VALUES (RequestUri, RequestMessage);
    SELECT LAST_INSERT_ID() AS Id;
END //

CREATE PROCEDURE SP_UpdateLogs(IN Id INT, IN ResMessage LONGTEXT)
BEGIN
    UPDATE ServiceLog l SET l.ResMessage = ResMessage WHERE l.Id = Id;
END //
DELIMITER ;
