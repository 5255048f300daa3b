/*
 * Resets the test database to a fixed seed and runs ad-hoc SQL for the tests, each call over its
 * own short-lived MariaDB connection built from the "mariadb" app setting. Test parallelization is
 * off for the whole assembly because every test class resets the same shared rows in its
 * constructor. Tests running at the same time would wipe each other's data.
 */
using System.Configuration;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalmeRia.Tests
{
    /// <summary>
    /// Test data, written straight into MariaDB: every test starts from the same rows.
    /// </summary>
    public static class Db
    {
        /// <summary>
        /// Tables holding vehicle, employee or district ids are emptied before those tables, and
        /// only the tester account is replaced, so other accounts persist. The vehicle flags give
        /// two active EMSO units, two active pilot units, and one inactive of each.
        /// </summary>
        const string Seed = @"
DELETE FROM work_sessions; DELETE FROM geofence_events; DELETE FROM employees; DELETE FROM vehicles; DELETE FROM districts;
DELETE FROM accounts WHERE username = 'tester';
INSERT INTO accounts (username, password, RoleId, displayInterval) VALUES ('tester', 'secret', 1, 30);
INSERT INTO districts (PK_districtid, district_name) VALUES (1, 'Pune'), (2, 'Nashik');
INSERT INTO vehicles (VehicleId, VehicleName, DistrictId, VehicleType, Status, Latitude, Longitude, Speed, EmsoGpsActive, PilotGpsActive, LastReceived) VALUES
 (1, 'MH-01', 1, 'ALS', 'Busy', 18.52, 73.85, 42.5, 1, 0, '2026-12-01 09:30:00'),
 (2, 'MH-02', 1, 'BLS', 'Available', 18.60, 73.80, 0, 0, 1, '2026-12-01 09:45:00'),
 (3, 'MH-03', 2, 'ALS', 'Maintenance', 20.00, 73.78, 0, 1, 1, '2026-12-01 08:00:00');
INSERT INTO employees (EmpId, EmpName, DistrictId, BaseLocation) VALUES (1, 'Asha', 1, 'Base A'), (2, 'Ravi', 1, 'Base B'), (3, 'Sunil', 2, 'Base C');
INSERT INTO geofence_events (VehicleId, EmpId, Geofence, Direction, EventTime) VALUES
 (1, 1, 'Depot', 'In', '2026-12-01 10:00:00'), (2, 2, 'Hospital', 'Out', '2026-12-02 11:00:00'), (3, 3, 'Depot', 'In', '2026-12-03 12:00:00');
INSERT INTO work_sessions (EmpId, VehicleId, StartTime, EndTime) VALUES
 (1, 1, '2026-12-01 08:00:00', '2026-12-01 16:00:00'), (3, 3, '2026-12-02 09:00:00', '2026-12-02 13:30:00');";

        public static void Reset() => Run(Seed);

        public static object Run(string sql)
        {
            using (var con = new MySqlConnection(ConfigurationManager.AppSettings["mariadb"]))
            {
                con.Open();
                // ExecuteScalar returns the first column of the first row, or null for the seed
                // script, whose statements return no rows; all statements in a multi-statement
                // string run through this one command.
                return new MySqlCommand(sql, con).ExecuteScalar();
            }
        }
    }
}
