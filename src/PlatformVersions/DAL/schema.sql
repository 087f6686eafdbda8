CREATE TABLE platforms (
    id smallserial PRIMARY KEY,
    name text NOT NULL UNIQUE
);
INSERT INTO platforms (name) VALUES ('None');
