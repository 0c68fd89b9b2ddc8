using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Upgrade kinds and the upgrade tables; boosterData is Resources/UpgradeTables/Boosters, a
/// spreadsheet whose first row names the columns and whose first column names the rows.
/// </summary>
public static class UpgradeData2 {
    public enum UpgradeCategory {
        Engine,
        Induction,
        Intake,
        Drivetrain,
        Tires,
        Weight,
        Nitro,
        Turbo
    }

    public enum UpgradeGrade {
        Nothing,
        Silver,
        Race
    }

    public class Table {
        readonly Dictionary<string, Dictionary<string, float>> rows = new Dictionary<string, Dictionary<string, float>>();

        public Table(Xml2Table.XmlData xml) {
            var header = xml.data[0];
            for (int i = 1; i < xml.data.Count; i++) {
                var cells = xml.data[i];
                var row = new Dictionary<string, float>();
                for (int j = 1; j < cells.Count && j < header.Count; j++) {
                    float value;
                    if (float.TryParse(cells[j], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value)) {
                        row[header[j]] = value;
                    }
                }
                rows[cells[0]] = row;
            }
        }

        public float GetValue(string row, string column) {
            return rows[row][column];
        }
    }

    public static Table boosterData;

    /// <summary>
    /// Loads the tables unless they are loaded.
    /// </summary>
    public static void CheckLoaded() {
        if (boosterData == null) {
            ReloadTables();
        }
    }

    public static void ReloadTables() {
        boosterData = new Table(Xml2Table.LoadXmlFromAsset(Resources.Load<TextAsset>("UpgradeTables/Boosters")));
    }
}
