-- JalmeRia database for MariaDB: the tables and the stored procedures that the data layer and the
-- pages call. Each procedure's parameters are named as the callers' SqlParameters without '@'.
-- Values reach SQL only as parameters. Load it with: mariadb < DataAccess/sql/JalmeRia.sql

CREATE DATABASE IF NOT EXISTS JalmeRia CHARACTER SET utf8mb4;
USE JalmeRia;

CREATE USER IF NOT EXISTS 'jalmeria'@'localhost' IDENTIFIED BY 'jalmeria';
CREATE USER IF NOT EXISTS 'jalmeria'@'127.0.0.1' IDENTIFIED BY 'jalmeria';
GRANT ALL PRIVILEGES ON JalmeRia.* TO 'jalmeria'@'localhost';
GRANT ALL PRIVILEGES ON JalmeRia.* TO 'jalmeria'@'127.0.0.1';

CREATE TABLE IF NOT EXISTS accounts (
    AccId INT AUTO_INCREMENT PRIMARY KEY,
    RoleId INT NOT NULL DEFAULT 1,
    username VARCHAR(100) NOT NULL UNIQUE,
    password VARCHAR(100) NOT NULL,
    displayInterval INT NOT NULL DEFAULT 60
);

CREATE TABLE IF NOT EXISTS districts (
    PK_districtid INT AUTO_INCREMENT PRIMARY KEY,
    district_name VARCHAR(100) NOT NULL UNIQUE
);

CREATE TABLE IF NOT EXISTS vehicles (
    VehicleId INT AUTO_INCREMENT PRIMARY KEY,
    VehicleName VARCHAR(50) NOT NULL UNIQUE,
    DistrictId INT NOT NULL,
    VehicleType VARCHAR(50) NOT NULL,
    Status VARCHAR(20) NOT NULL DEFAULT 'Available',  -- Available, Busy or Maintenance
    Latitude DOUBLE NULL,
    Longitude DOUBLE NULL,
    Speed DOUBLE NOT NULL DEFAULT 0,
    EmsoGpsActive TINYINT NOT NULL DEFAULT 0,
    PilotGpsActive TINYINT NOT NULL DEFAULT 0,
    LastReceived DATETIME NULL,
    FOREIGN KEY (DistrictId) REFERENCES districts (PK_districtid)
);

CREATE TABLE IF NOT EXISTS employees (
    EmpId BIGINT AUTO_INCREMENT PRIMARY KEY,
    EmpName VARCHAR(100) NOT NULL,
    DistrictId INT NOT NULL,
    BaseLocation VARCHAR(100) NOT NULL,
    FOREIGN KEY (DistrictId) REFERENCES districts (PK_districtid)
);

CREATE TABLE IF NOT EXISTS geofence_events (
    EventId BIGINT AUTO_INCREMENT PRIMARY KEY,
    VehicleId INT NOT NULL,
    EmpId BIGINT NULL,
    Geofence VARCHAR(100) NOT NULL,
    Direction VARCHAR(3) NOT NULL,  -- In or Out
    EventTime DATETIME NOT NULL,
    FOREIGN KEY (VehicleId) REFERENCES vehicles (VehicleId),
    FOREIGN KEY (EmpId) REFERENCES employees (EmpId)
);

CREATE TABLE IF NOT EXISTS work_sessions (
    SessionId BIGINT AUTO_INCREMENT PRIMARY KEY,
    EmpId BIGINT NOT NULL,
    VehicleId INT NOT NULL,
    StartTime DATETIME NOT NULL,
    EndTime DATETIME NULL,
    FOREIGN KEY (EmpId) REFERENCES employees (EmpId),
    FOREIGN KEY (VehicleId) REFERENCES vehicles (VehicleId)
);

DELIMITER //

-- A row only for a matching username and password.
CREATE OR REPLACE PROCEDURE proc_Login(IN username VARCHAR(100), IN password VARCHAR(100))
BEGIN
    SELECT a.AccId, a.RoleId, a.username, a.displayInterval
    FROM accounts a
    WHERE a.username = username AND a.password = password;
END //

-- mode 1 grid, 2 districts, 3 markers, 4 one district's markers and counts, 5 totals,
-- 6 a district's vehicles (its id arrives in distName), 8 GPS counts.
CREATE OR REPLACE PROCEDURE proc_API_MEMsLiveAmbulanceDashboard(IN mode INT, IN distName VARCHAR(100),
    IN username VARCHAR(100), IN accesskey VARCHAR(100), IN distId INT)
BEGIN
    DECLARE allDistricts BOOLEAN DEFAULT distName IS NULL OR distName = 'All District';
    IF mode = 1 THEN
        SELECT v.VehicleName AS Vehicle, d.district_name AS District, v.VehicleType AS Type, v.Status,
               v.Speed, v.Latitude, v.Longitude, v.LastReceived AS LastDataReceived
        FROM vehicles v JOIN districts d ON d.PK_districtid = v.DistrictId
        WHERE allDistricts OR d.district_name = distName
        ORDER BY d.district_name, v.VehicleName;
    ELSEIF mode = 2 THEN
        SELECT d.PK_districtid, d.district_name FROM districts d ORDER BY d.district_name;
    ELSEIF mode IN (3, 4) THEN
        SELECT v.VehicleName AS vehicleName, v.Latitude AS latitude, v.Longitude AS longitude,
               CASE v.Status WHEN 'Available' THEN 'green' WHEN 'Busy' THEN 'red' ELSE 'gray' END AS color,
               v.Speed AS speed, d.district_name AS display1, v.Status AS display2,
               DATE_FORMAT(v.LastReceived, '%Y-%m-%d %H:%i:%s') AS datetim,
               COUNT(*) OVER () AS counts, NULL AS distance, v.VehicleType AS vehicleType,
               COUNT(*) OVER () AS Total,
               SUM(v.Status = 'Available') OVER () AS Available,
               SUM(v.Status = 'Busy') OVER () AS Busy,
               SUM(v.Status = 'Maintenance') OVER () AS Maintenance
        FROM vehicles v JOIN districts d ON d.PK_districtid = v.DistrictId
        WHERE mode = 3
           OR (IFNULL(distId, 0) > 0 AND d.PK_districtid = distId)
           OR (IFNULL(distId, 0) = 0 AND (allDistricts OR d.district_name = distName))
        ORDER BY v.VehicleName;
    ELSEIF mode = 5 THEN
        SELECT COUNT(*) AS total, IFNULL(SUM(v.Status = 'Available'), 0) AS available,
               IFNULL(SUM(v.Status = 'Busy'), 0) AS busy, IFNULL(SUM(v.Status = 'Maintenance'), 0) AS maintenance
        FROM vehicles v;
    ELSEIF mode = 6 THEN
        SELECT v.VehicleName AS AmbNo, v.Latitude AS AmbLat, v.Longitude AS AmbLng, v.Status AS AmbStatus
        FROM vehicles v
        WHERE v.DistrictId = CAST(distName AS INT)
        ORDER BY v.VehicleName;
    ELSEIF mode = 8 THEN
        SELECT IFNULL(SUM(v.EmsoGpsActive = 1), 0) AS EMSOGPSTrue, IFNULL(SUM(v.EmsoGpsActive = 0), 0) AS EMSOGPSFalse,
               IFNULL(SUM(v.PilotGpsActive = 1), 0) AS PilotGPSTrue, IFNULL(SUM(v.PilotGpsActive = 0), 0) AS PilotGPSFalse
        FROM vehicles v;
    END IF;
END //

-- mode 1: when data last came from each vehicle.
CREATE OR REPLACE PROCEDURE Proc_DataRecievedReport(IN mode BIGINT)
BEGIN
    IF mode = 1 THEN
        SELECT v.VehicleName AS Vehicle, d.district_name AS District, v.Status,
               v.LastReceived AS LastDataReceived,
               TIMESTAMPDIFF(MINUTE, v.LastReceived, NOW()) AS MinutesSinceData
        FROM vehicles v JOIN districts d ON d.PK_districtid = v.DistrictId
        ORDER BY v.LastReceived DESC, v.VehicleName;
    END IF;
END //

-- mode 1: geofence in/out alerts, newest first.
CREATE OR REPLACE PROCEDURE Proc_GeofenceInOutAlert(IN mode BIGINT)
BEGIN
    IF mode = 1 THEN
        SELECT v.VehicleName AS Vehicle, d.district_name AS District, e.EmpName AS Employee,
               g.Geofence, g.Direction AS InOrOut, g.EventTime
        FROM geofence_events g
        JOIN vehicles v ON v.VehicleId = g.VehicleId
        JOIN districts d ON d.PK_districtid = v.DistrictId
        LEFT JOIN employees e ON e.EmpId = g.EmpId
        ORDER BY g.EventTime DESC, g.EventId DESC;
    END IF;
END //

-- Geofence in/out events between the dates; each filter that is set narrows the rows.
CREATE OR REPLACE PROCEDURE proc_FetchGeofenceReport(IN mode INT, IN district VARCHAR(100), IN EmpId BIGINT,
    IN Name VARCHAR(100), IN Baseloc VARCHAR(100), IN startdate VARCHAR(30), IN enddate VARCHAR(30),
    IN type VARCHAR(10), IN Vehicle VARCHAR(50))
BEGIN
    SELECT v.VehicleName AS Vehicle, d.district_name AS District, e.EmpName AS Employee,
           e.BaseLocation, g.Geofence, g.Direction AS Type, g.EventTime
    FROM geofence_events g
    JOIN vehicles v ON v.VehicleId = g.VehicleId
    JOIN districts d ON d.PK_districtid = v.DistrictId
    LEFT JOIN employees e ON e.EmpId = g.EmpId
    WHERE g.EventTime >= CAST(startdate AS DATETIME) AND g.EventTime <= CAST(enddate AS DATETIME)
      AND (IFNULL(district, '') IN ('', '0', 'All District') OR d.district_name = district)
      AND (IFNULL(EmpId, 0) = 0 OR g.EmpId = EmpId)
      AND (IFNULL(Name, '') = '' OR e.EmpName = Name)
      AND (IFNULL(Baseloc, '') = '' OR e.BaseLocation = Baseloc)
      AND (IFNULL(type, '') = '' OR g.Direction = type)
      AND (IFNULL(Vehicle, '') = '' OR v.VehicleName = Vehicle)
    ORDER BY g.EventTime, g.EventId;
END //

-- mode 1 districts, 2 a district's employees, 3 the report, 4 vehicles, 5 a district's vehicles.
CREATE OR REPLACE PROCEDURE proc_workhourreport(IN mode INT, IN district VARCHAR(100), IN PEId BIGINT,
    IN Name VARCHAR(100), IN Baseloc VARCHAR(100), IN startdate VARCHAR(30), IN enddate VARCHAR(30),
    IN vehicle VARCHAR(50))
BEGIN
    IF mode = 1 THEN
        SELECT d.district_name AS District FROM districts d ORDER BY d.district_name;
    ELSEIF mode = 2 THEN
        SELECT e.EmpId AS id, e.EmpName AS name
        FROM employees e JOIN districts d ON d.PK_districtid = e.DistrictId
        WHERE d.district_name = district
        ORDER BY e.EmpName;
    ELSEIF mode = 3 THEN
        SELECT e.EmpName AS Employee, d.district_name AS District, e.BaseLocation, v.VehicleName AS Vehicle,
               w.StartTime, w.EndTime,
               ROUND(TIMESTAMPDIFF(MINUTE, w.StartTime, w.EndTime) / 60, 2) AS WorkHours
        FROM work_sessions w
        JOIN employees e ON e.EmpId = w.EmpId
        JOIN districts d ON d.PK_districtid = e.DistrictId
        JOIN vehicles v ON v.VehicleId = w.VehicleId
        WHERE w.StartTime >= CAST(startdate AS DATETIME) AND w.StartTime <= CAST(enddate AS DATETIME)
          AND (IFNULL(district, '0') = '0' OR d.district_name = district)
          AND (IFNULL(PEId, 0) = 0 OR w.EmpId = PEId)
          AND (IFNULL(Name, '') = '' OR e.EmpName = Name)
          AND (IFNULL(Baseloc, '') = '' OR e.BaseLocation = Baseloc)
          AND (vehicle IS NULL OR v.VehicleName = vehicle)
        ORDER BY w.StartTime, e.EmpName;
    ELSEIF mode = 4 THEN
        SELECT v.VehicleName FROM vehicles v ORDER BY v.VehicleName;
    ELSEIF mode = 5 THEN
        SELECT v.VehicleName
        FROM vehicles v JOIN districts d ON d.PK_districtid = v.DistrictId
        WHERE d.district_name = district
        ORDER BY v.VehicleName;
    END IF;
END //

DELIMITER ;
