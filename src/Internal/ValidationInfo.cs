/*
 * Carries the settings and outcome of one data validation pass: the column information,
 * random-data styles, a crosstab flag and a numeric hint are fixed at construction, while the
 * validity flag, problem and solution messages and the series configuration path stay writable for
 * the checks to update.
 */
using DravoTec.WinForms.Data;

namespace DravoTec.WinForms.Internal {
    public class ValidationInfo
    {
        /// <summary>
        /// Starts true; a check that fails is expected to clear it through IsStillValid.
        /// </summary>
        bool stillValid = true;
        bool tryCrosstab;
        string seriesConfigPath="";

        string seriesErrorProblem="";
        string seriesErrorSolution="";

        DravoTec.WinForms.RandomDataStyles randomData;

        ValidationColumnInfo columnInfo;

        long hint;

        public ValidationInfo(ValidationColumnInfo validationColumnInfo, 
            DravoTec.WinForms.RandomDataStyles randomDataStyles, bool tryCrosstab, long hint)
        {
            stillValid = true;
            this.hint = hint;
            this.tryCrosstab = tryCrosstab;
            // Error texts and the configuration path start empty rather than null, so readers can
            // use them without a null check.
            seriesErrorProblem = seriesConfigPath = string.Empty;
            seriesErrorSolution = string.Empty;
            randomData = randomDataStyles;
            columnInfo = validationColumnInfo;

        }

        /// <summary>
        /// Uses a hint of 0.
        /// </summary>
        public ValidationInfo(ValidationColumnInfo validationColumnInfo, 
            DravoTec.WinForms.RandomDataStyles randomDataStyles, bool tryCrosstab)
            : 
            this (validationColumnInfo, randomDataStyles, tryCrosstab, 0) {
        }

        public ValidationColumnInfo Columns { get { return this.columnInfo; } }
        public DravoTec.WinForms.RandomDataStyles Styles { get { return this.randomData; } }
        public bool IsStillValid { get { return stillValid; } set { stillValid = value; } }
        public bool TryCrosstab { get { return tryCrosstab; } set { tryCrosstab = value; } }
        public string ErrorMessageProblem { get { return this.seriesErrorProblem; } set { this.seriesErrorProblem = value; } }
        public string ErrorMessageSolution { get { return this.seriesErrorSolution; } set { this.seriesErrorSolution = value; } }
        public string SeriesConfigPath { get { return this.seriesConfigPath; } set { this.seriesConfigPath = value; } }
        public long Hint { get { return this.hint; } }
    }
}
