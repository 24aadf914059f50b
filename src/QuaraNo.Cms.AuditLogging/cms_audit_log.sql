CREATE TABLE IF NOT EXISTS cms_audit_log (
    id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    time_start DATETIME NULL,
    time_end DATETIME NULL,
    authentication_type INTEGER NULL,
    fk_session INTEGER NULL,
    fk_account INTEGER NULL,
    origin VARCHAR(64) NULL,
    uri VARCHAR(250) NULL,
    method VARCHAR(8) NULL,
    payload VARCHAR(65536) NULL,
    invocation INTEGER NULL,
    status_code INTEGER NULL
);
CREATE INDEX IF NOT EXISTS ix_time_start ON cms_audit_log (time_start);
CREATE INDEX IF NOT EXISTS ix_time_end ON cms_audit_log (time_end);
CREATE INDEX IF NOT EXISTS ix_authentication_type ON cms_audit_log (authentication_type);
CREATE INDEX IF NOT EXISTS ix_session ON cms_audit_log (fk_session);
CREATE INDEX IF NOT EXISTS ix_account ON cms_audit_log (fk_account);
CREATE INDEX IF NOT EXISTS ix_invocation ON cms_audit_log (invocation);
CREATE INDEX IF NOT EXISTS ix_status_code ON cms_audit_log (status_code);
