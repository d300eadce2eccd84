/*
 * Stand-in for HIVModellingLibrary.dll, the maker's native estimation engine, which cannot be had.
 * It is not the estimation method: it exports the entry points that the program calls through
 * Utils/LibraryManager.cs and derives each output column from the input data with plain arithmetic, so that the
 * tool can run a model, show progress and read results.
 *
 * Input (the input data path): the CSV files the tool writes for one risk group, a year column and
 * one count column, "," separated with "." decimals.
 * Output (the output results path), with the decimal and list separators it was given:
 *   Incidence method: Result_main.csv (run 0 is the main fit, runs 1..N the bootstrap iterations),
 *   Param_BS.csv (deviances per run) and Result_main_ConfIntervals.csv (bounds per year).
 *   London method type 1 / 2: Result_LM_1.csv / Result_LM_2.csv.
 *
 * How each incidence column is derived, for the years MinYear .. MaxYear - 1:
 *   *_D              the observed count of the year (0 when the year or the file is missing).
 *   *_Obs_M, N_AIDS_M a three-year centred moving average of the observed counts.
 *   t_diag           mean time to diagnosis: the CD4 categories 1..4 (CD4 >= 500 .. < 200) stand for
 *                    1, 3, 5 and 8 years since infection, weighted by the smoothed CD4 counts of
 *                    the year; 4.25 (their plain mean) when the year has no CD4 counts.
 *   t_diag_p25/50/75 the category time at which the cumulative CD4 weight reaches 25/50/75 %.
 *   D_Avg_Time       t_diag averaged over the years so far, weighted by the smoothed diagnoses.
 *   N_Inf_M          the smoothed diagnoses t_diag years later (the last year when beyond it).
 *   N_Alive          cumulative infections less cumulative deaths (Dead.csv), at least 0.
 *   N_Alive_Diag_M   cumulative smoothed diagnoses less cumulative deaths, between 0 and N_Alive.
 *   N_Und            N_Alive - N_Alive_Diag_M; N_Und_Alive_p is it in percent of N_Alive.
 *   N_Und_CD4_3_M/4  N_Und times the share of CD4 category 3 / 4 among the CD4 counts of the year.
 * LL_* is the Poisson deviance between the observed and the smoothed counts over the years of the
 * fit range given for that series, N_LL_* the number of years compared. A bootstrap iteration
 * redraws every observed count from a Poisson distribution and derives the columns again; the
 * confidence bounds are the minimum and maximum over the iterations (the main fit without them).
 * The other settings (knots, spline, theta, delta, LHS, ...) are kept but not used.
 *
 * London method type t reads HIV_CD4_LM_t_0..9.csv. Bands 1..9 are taken as CD4 bands from the
 * lowest; bands 1-2 count as CD4 < 200 and bands 1-4 as CD4 < 350, band 0 (no CD4 count) is shared
 * out in proportion to bands 1-9, and the result is scaled by the rate W. The bounds are
 * the Poisson normal approximation (value -/+ 1.96 W sqrt(count)). The _ALL files are not read.
 */
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#ifdef _WIN32
#define EXPORT __declspec(dllexport)
#else
#define EXPORT __attribute__((visibility("default")))
#endif

typedef void (*progress_provider)(int value, const char *text);
typedef int (*cancellation_pending)(void);

#define MAX_YEARS 300
#define MAX_INTERVALS 64
#define NUM_SERIES 8
#define NUM_COLUMNS 26

enum { S_HIV, S_HIVAIDS, S_AIDS, S_DEAD, S_CD4_1, S_CD4_2, S_CD4_3, S_CD4_4 };
static const char *SERIES_FILES[NUM_SERIES] = { "HIV", "HIVAIDS", "AIDS", "Dead", "HIV_CD4_1", "HIV_CD4_2", "HIV_CD4_3", "HIV_CD4_4" };

/* The columns of Result_main.csv after run and year, in the order HivSubModel reads them. */
static const char *MODEL_COLUMNS[NUM_COLUMNS] = {
    "N_HIV_D", "N_HIV_Obs_M", "N_CD4_1_D", "N_CD4_2_D", "N_CD4_3_D", "N_CD4_4_D",
    "N_CD4_1_Obs_M", "N_CD4_2_Obs_M", "N_CD4_3_Obs_M", "N_CD4_4_Obs_M", "N_AIDS_D", "N_AIDS_M",
    "N_HIVAIDS_D", "N_HIVAIDS_Obs_M", "N_Inf_M", "t_diag", "t_diag_p50", "t_diag_p25", "t_diag_p75",
    "D_Avg_Time", "N_Alive", "N_Alive_Diag_M", "N_Und", "N_Und_Alive_p", "N_Und_CD4_3_M", "N_Und_CD4_4_M" };

static const double CD4_TIMES[4] = { 1.0, 3.0, 5.0, 8.0 };

static progress_provider progress = NULL;
static cancellation_pending cancelled = NULL;

static struct {
    int modelType, autoThetaFix, minYear, maxYear, noKnots, noTime, cd4Rate, startIncZero, fitDist;
    int maxIncCorr, splineType, doLHS, doBS, noBootstrap, noRunLHS, noRunBS, doLondon, doLondon1, doLondon2;
    int lmType, lmNoBootstrap, doIncidence, nIterMax, startRandom;
    double fitPosMin, fitPosMax, fitAIDSPosMin, fitAIDSPosMax, fitAIDSMin, fitAIDSMax, fitCD4Min, fitCD4Max;
    double fitLMMin, fitLMMax, delta4Fac, lmRateW, rDisp, ciLower, ciUpper;
    double tc[MAX_INTERVALS][4];
    int tcLhs[MAX_INTERVALS], theta[MAX_INTERVALS], delta[4][MAX_INTERVALS];
    char version[256], inputPath[1024], outputPath[1024], country[64], decimalSeparator, listSeparator;
} model;

static void copy_text(char *target, size_t size, const char *value)
{
    strncpy(target, value ? value : "", size - 1);
    target[size - 1] = '\0';
}

static int is_cancelled(void)
{
    return cancelled != NULL && cancelled() != 0;
}

static void report(int value, const char *text)
{
    if (progress != NULL)
        progress(value, text);
}

/* Reads "year,count" rows into values[year - firstYear]; returns 0 when the file is missing. */
static int read_series(const char *name, double *values, int firstYear, int years)
{
    char path[1200], line[4096];
    FILE *file;
    memset(values, 0, sizeof(double) * years);
    snprintf(path, sizeof(path), "%s/%s.csv", model.inputPath, name);
    file = fopen(path, "r");
    if (file == NULL)
        return 0;
    if (fgets(line, sizeof(line), file) != NULL) {
        while (fgets(line, sizeof(line), file) != NULL) {
            char *comma = strchr(line, ',');
            int year = (int)floor(strtod(line, NULL) + 0.5);
            if (comma != NULL && year >= firstYear && year - firstYear < years)
                values[year - firstYear] = strtod(comma + 1, NULL);
        }
    }
    fclose(file);
    return 1;
}

static void smooth(const double *x, double *out, int n)
{
    for (int i = 0; i < n; i++) {
        double sum = 0;
        int count = 0;
        for (int j = i - 1; j <= i + 1; j++) {
            if (j >= 0 && j < n) {
                sum += x[j];
                count++;
            }
        }
        out[i] = sum / count;
    }
}

/* Derives the model columns from the observed series; out[c][i] is column c in year i. */
static void derive(double obs[NUM_SERIES][MAX_YEARS], double out[NUM_COLUMNS][MAX_YEARS], int n)
{
    double sm[NUM_SERIES][MAX_YEARS];
    double infections = 0, deaths = 0, diagnosed = 0, weightedTime = 0, weights = 0;
    for (int s = 0; s < NUM_SERIES; s++)
        smooth(obs[s], sm[s], n);
    for (int i = 0; i < n; i++) {
        double cd4Total = 0, t = 4.25, p[3] = { 4.25, 4.25, 4.25 };
        for (int k = 0; k < 4; k++)
            cd4Total += sm[S_CD4_1 + k][i];
        if (cd4Total > 0) {
            double cumulative = 0;
            const double levels[3] = { 0.25, 0.5, 0.75 };
            int level = 0;
            t = 0;
            for (int k = 0; k < 4; k++) {
                t += CD4_TIMES[k] * sm[S_CD4_1 + k][i] / cd4Total;
                cumulative += sm[S_CD4_1 + k][i] / cd4Total;
                while (level < 3 && cumulative >= levels[level] - 1e-12)
                    p[level++] = CD4_TIMES[k];
            }
        }
        out[0][i] = obs[S_HIV][i];
        out[1][i] = sm[S_HIV][i];
        for (int k = 0; k < 4; k++) {
            out[2 + k][i] = obs[S_CD4_1 + k][i];
            out[6 + k][i] = sm[S_CD4_1 + k][i];
        }
        out[10][i] = obs[S_AIDS][i];
        out[11][i] = sm[S_AIDS][i];
        out[12][i] = obs[S_HIVAIDS][i];
        out[13][i] = sm[S_HIVAIDS][i];
        out[15][i] = t;
        out[16][i] = p[1];
        out[17][i] = p[0];
        out[18][i] = p[2];
        weightedTime += t * sm[S_HIV][i];
        weights += sm[S_HIV][i];
        out[19][i] = weights > 0 ? weightedTime / weights : t;
        out[24][i] = cd4Total > 0 ? sm[S_CD4_3][i] / cd4Total : 0;
        out[25][i] = cd4Total > 0 ? sm[S_CD4_4][i] / cd4Total : 0;
    }
    for (int i = 0; i < n; i++) {
        int later = i + (int)floor(out[15][i] + 0.5);
        double alive, aliveDiagnosed;
        out[14][i] = sm[S_HIV][later < n ? later : n - 1];
        infections += out[14][i];
        diagnosed += sm[S_HIV][i];
        deaths += obs[S_DEAD][i];
        alive = fmax(0, infections - deaths);
        aliveDiagnosed = fmin(alive, fmax(0, diagnosed - deaths));
        out[20][i] = alive;
        out[21][i] = aliveDiagnosed;
        out[22][i] = alive - aliveDiagnosed;
        out[23][i] = alive > 0 ? 100.0 * out[22][i] / alive : 0;
        out[24][i] *= out[22][i];
        out[25][i] *= out[22][i];
    }
}

/* Poisson deviance of the observed counts against the model over [from, to]; *years counts them. */
static double deviance(const double *observed, const double *fitted, int n, double from, double to, int present, int *years)
{
    double sum = 0;
    *years = 0;
    if (!present)
        return 0;
    for (int i = 0; i < n; i++) {
        int year = model.minYear + i;
        double mu = fmax(fitted[i], 1e-9);
        if (year < from || year > to)
            continue;
        sum += (observed[i] > 0 ? observed[i] * log(observed[i] / mu) : 0) - (observed[i] - mu);
        (*years)++;
    }
    return 2 * sum;
}

/* Draws a Poisson count (Knuth's method; normal approximation for large means). */
static double draw_poisson(double mean)
{
    if (mean <= 0)
        return 0;
    if (mean > 30) {
        double u1 = (rand() + 1.0) / (RAND_MAX + 2.0), u2 = (rand() + 1.0) / (RAND_MAX + 2.0);
        return fmax(0, floor(mean + sqrt(mean) * sqrt(-2 * log(u1)) * cos(6.283185307179586 * u2) + 0.5));
    } else {
        double limit = exp(-mean), product = 1;
        int count = -1;
        do {
            count++;
            product *= (rand() + 1.0) / (RAND_MAX + 2.0);
        } while (product > limit);
        return count;
    }
}

/* Observed columns end in "_D" and get no confidence bounds. */
static int is_observed(const char *column)
{
    size_t length = strlen(column);
    return length >= 2 && strcmp(column + length - 2, "_D") == 0;
}

static void write_number(FILE *file, double value)
{
    char text[64];
    snprintf(text, sizeof(text), "%.6f", value);
    for (char *c = text; *c; c++)
        if (*c == '.')
            *c = model.decimalSeparator;
    fputs(text, file);
}

static FILE *open_output(const char *name)
{
    char path[1200];
    snprintf(path, sizeof(path), "%s/%s", model.outputPath, name);
    return fopen(path, "w");
}

static void run_incidence(void)
{
    static double obs[NUM_SERIES][MAX_YEARS], draw[NUM_SERIES][MAX_YEARS], out[NUM_COLUMNS][MAX_YEARS];
    static double low[NUM_COLUMNS][MAX_YEARS], high[NUM_COLUMNS][MAX_YEARS];
    static const char *LL_NAMES[7] = { "LL_HIV", "LL_CD4_1", "LL_CD4_2", "LL_CD4_3", "LL_CD4_4", "LL_HIVAIDS", "LL_AIDS" };
    int present[NUM_SERIES], n = model.maxYear - model.minYear, runs = model.doBS ? model.noBootstrap : 0, done = 0;
    char sep = model.listSeparator, message[128];
    FILE *mainFile, *paramFile, *ciFile;

    if (n <= 0 || n > MAX_YEARS)
        return;
    for (int s = 0; s < NUM_SERIES; s++)
        present[s] = read_series(SERIES_FILES[s], obs[s], model.minYear, n);
    mainFile = open_output("Result_main.csv");
    paramFile = open_output("Param_BS.csv");
    ciFile = open_output("Result_main_ConfIntervals.csv");
    if (mainFile == NULL || paramFile == NULL || ciFile == NULL)
        goto close;

    fprintf(mainFile, "run%cyear", sep);
    for (int c = 0; c < NUM_COLUMNS; c++)
        fprintf(mainFile, "%c%s", sep, MODEL_COLUMNS[c]);
    fprintf(paramFile, "run");
    for (int l = 0; l < 7; l++)
        fprintf(paramFile, "%c%s%cN_%s", sep, LL_NAMES[l], sep, LL_NAMES[l]);
    fputc('\n', mainFile);
    fputc('\n', paramFile);
    srand(model.startRandom ? (unsigned)time(NULL) : 1u);

    for (int run = 0; run <= runs; run++) {
        double fits[7][3] = {
            { S_HIV, model.fitPosMin, model.fitPosMax }, { S_CD4_1, model.fitCD4Min, model.fitCD4Max },
            { S_CD4_2, model.fitCD4Min, model.fitCD4Max }, { S_CD4_3, model.fitCD4Min, model.fitCD4Max },
            { S_CD4_4, model.fitCD4Min, model.fitCD4Max }, { S_HIVAIDS, model.fitAIDSPosMin, model.fitAIDSPosMax },
            { S_AIDS, model.fitAIDSMin, model.fitAIDSMax } };
        const int fitted[7] = { 1, 6, 7, 8, 9, 13, 11 };
        if (is_cancelled())
            break;
        if (run == 0)
            snprintf(message, sizeof(message), "Main fit started\n");
        else
            snprintf(message, sizeof(message), "Bootstrap iteration %d of %d started\n", run, runs);
        report(run, message);

        for (int s = 0; s < NUM_SERIES; s++)
            for (int i = 0; i < n; i++)
                draw[s][i] = run == 0 || s == S_DEAD ? obs[s][i] : draw_poisson(obs[s][i]);
        derive(draw, out, n);

        for (int i = 0; i < n; i++) {
            fprintf(mainFile, "%d%c%d", run, sep, model.minYear + i);
            for (int c = 0; c < NUM_COLUMNS; c++) {
                fputc(sep, mainFile);
                write_number(mainFile, out[c][i]);
                /* Run 0 fills the bounds; the first bootstrap iteration replaces them. */
                if (run <= 1 || out[c][i] < low[c][i])
                    low[c][i] = out[c][i];
                if (run <= 1 || out[c][i] > high[c][i])
                    high[c][i] = out[c][i];
            }
            fputc('\n', mainFile);
        }
        fprintf(paramFile, "%d", run);
        for (int l = 0; l < 7; l++) {
            int years;
            int s = (int)fits[l][0];
            double d = deviance(draw[s], out[fitted[l]], n, fits[l][1], fits[l][2], present[s], &years);
            fputc(sep, paramFile);
            write_number(paramFile, d);
            fprintf(paramFile, "%c%d", sep, years);
        }
        fputc('\n', paramFile);

        done = run;
    }

    fprintf(ciFile, "run%cyear", sep);
    for (int c = 0; c < NUM_COLUMNS; c++)
        if (!is_observed(MODEL_COLUMNS[c]))
            fprintf(ciFile, "%c%s_LB%c%s_UB", sep, MODEL_COLUMNS[c], sep, MODEL_COLUMNS[c]);
    fputc('\n', ciFile);
    for (int i = 0; i < n; i++) {
        fprintf(ciFile, "%d%c%d", done, sep, model.minYear + i);
        for (int c = 0; c < NUM_COLUMNS; c++) {
            if (is_observed(MODEL_COLUMNS[c]))
                continue;
            fputc(sep, ciFile);
            write_number(ciFile, low[c][i]);
            fputc(sep, ciFile);
            write_number(ciFile, high[c][i]);
        }
        fputc('\n', ciFile);
    }

close:
    if (mainFile != NULL)
        fclose(mainFile);
    if (paramFile != NULL)
        fclose(paramFile);
    if (ciFile != NULL)
        fclose(ciFile);
}

static void run_london(int type)
{
    static double bands[10][MAX_YEARS];
    int first = (int)model.fitLMMin, n = (int)model.fitLMMax - first + 1;
    char name[64], sep = model.listSeparator;
    FILE *file;

    if (n <= 0 || n > MAX_YEARS)
        return;
    snprintf(name, sizeof(name), "London method type %d started\n", type);
    report(0, name);
    for (int k = 0; k < 10; k++) {
        snprintf(name, sizeof(name), "HIV_CD4_LM_%d_%d", type, k);
        read_series(name, bands[k], first, n);
    }
    snprintf(name, sizeof(name), "Result_LM_%d.csv", type);
    file = open_output(name);
    if (file == NULL)
        return;
    fprintf(file, "year%cN_200_ALL_M%cN_200_ALL_M_lcl%cN_200_ALL_M_ucl%cN_350_ALL_M%cN_350_ALL_M_lcl%cN_350_ALL_M_ucl\n", sep, sep, sep, sep, sep, sep);
    for (int i = 0; i < n; i++) {
        double known = 0, below200 = bands[1][i] + bands[2][i], below350 = below200 + bands[3][i] + bands[4][i];
        double counts[2], share;
        for (int k = 1; k < 10; k++)
            known += bands[k][i];
        share = known > 0 ? 1 + bands[0][i] / known : 1;
        counts[0] = below200 * share;
        counts[1] = below350 * share;
        fprintf(file, "%d", first + i);
        for (int j = 0; j < 2; j++) {
            double value = model.lmRateW * counts[j], margin = 1.96 * model.lmRateW * sqrt(counts[j]);
            fputc(sep, file);
            write_number(file, value);
            fputc(sep, file);
            write_number(file, fmax(0, value - margin));
            fputc(sep, file);
            write_number(file, value + margin);
        }
        fputc('\n', file);
    }
    fclose(file);
}

EXPORT void registerProgressProvider(progress_provider fn) { progress = fn; }
EXPORT void unRegisterProgressProvider(void) { progress = NULL; }
EXPORT void registerCancellationPending(cancellation_pending fn) { cancelled = fn; }
EXPORT void unRegisterCancellationPending(void) { cancelled = NULL; }

EXPORT const char *GetLibraryVersion(void)
{
    return "HIV Modelling Library stand-in 1.0";
}

/* The earliest start among the fit ranges that are not empty and end within the model years. */
EXPORT double GetFitMinYear(void)
{
    double ranges[4][2] = { { model.fitPosMin, model.fitPosMax }, { model.fitCD4Min, model.fitCD4Max },
                            { model.fitAIDSPosMin, model.fitAIDSPosMax }, { model.fitAIDSMin, model.fitAIDSMax } };
    double result = 0;
    for (int r = 0; r < 4; r++)
        if (ranges[r][0] <= ranges[r][1] && ranges[r][1] >= model.minYear && (result == 0 || ranges[r][0] < result))
            result = ranges[r][0];
    return result == 0 ? model.minYear : result;
}

EXPORT void InitializeModelRun(void)
{
    memset(&model, 0, sizeof(model));
    model.decimalSeparator = '.';
    model.listSeparator = ',';
    model.lmRateW = 1;
}

EXPORT void ProcessModelRun(void)
{
    if (model.doIncidence)
        run_incidence();
    if (model.doLondon && model.doLondon1 && !is_cancelled())
        run_london(1);
    if (model.doLondon && model.doLondon2 && !is_cancelled())
        run_london(2);
}

EXPORT void FinalizeModelRun(void)
{
}

EXPORT void jalbetorSetModelType(int value) { model.modelType = value; }
EXPORT void jalbetorSetModelVersion(const char *value) { copy_text(model.version, sizeof(model.version), value); }
EXPORT void jalbetorSetModelInputDataPath(const char *value) { copy_text(model.inputPath, sizeof(model.inputPath), value); }
EXPORT void jalbetorSetModelOutputResultsPath(const char *value) { copy_text(model.outputPath, sizeof(model.outputPath), value); }
EXPORT void jalbetorSetModelCountry(const char *value) { copy_text(model.country, sizeof(model.country), value); }
EXPORT void jalbetorSetAutoThetaFix(int value) { model.autoThetaFix = value; }
EXPORT void jalbetorSetMinYear(int value) { model.minYear = value; }
EXPORT void jalbetorSetMaxYear(int value) { model.maxYear = value; }
EXPORT void jalbetorSetFitPosMinYear(double value) { model.fitPosMin = value; }
EXPORT void jalbetorSetFitPosMaxYear(double value) { model.fitPosMax = value; }
EXPORT void jalbetorSetFitAIDSPosMinYear(double value) { model.fitAIDSPosMin = value; }
EXPORT void jalbetorSetFitAIDSPosMaxYear(double value) { model.fitAIDSPosMax = value; }
EXPORT void jalbetorSetFitAIDSMinYear(double value) { model.fitAIDSMin = value; }
EXPORT void jalbetorSetFitAIDSMaxYear(double value) { model.fitAIDSMax = value; }
EXPORT void jalbetorSetFitPosCD4MinYear(double value) { model.fitCD4Min = value; }
EXPORT void jalbetorSetFitPosCD4MaxYear(double value) { model.fitCD4Max = value; }
EXPORT void jalbetorSetFitLMMinYear(double value) { model.fitLMMin = value; }
EXPORT void jalbetorSetFitLMMaxYear(double value) { model.fitLMMax = value; }
EXPORT void jalbetorSetModelNoKnots(int value) { model.noKnots = value; }
EXPORT void jalbetorSetModelNoTime(int value) { model.noTime = value; }
EXPORT void jalbetorSetModelCD4Rate(int value) { model.cd4Rate = value; }
EXPORT void jalbetorSetStartIncZero(int value) { model.startIncZero = value; }
EXPORT void jalbetorSetModelFitDist(int value) { model.fitDist = value; }
EXPORT void jalbetorSetDelta4Fac(double value) { model.delta4Fac = value; }
EXPORT void jalbetorSetMaxIncCorr(int value) { model.maxIncCorr = value; }
EXPORT void jalbetorSetSplineType(int value) { model.splineType = value; }
EXPORT void jalbetorSetModelDoLHS(int value) { model.doLHS = value; }
EXPORT void jalbetorSetModelDoBS(int value) { model.doBS = value; }
EXPORT void jalbetorSetModelNoBootstrap(int value) { model.noBootstrap = value; }
EXPORT void jalbetorSetModelNoRunLHS(int value) { model.noRunLHS = value; }
EXPORT void jalbetorSetModelNoRunBS(int value) { model.noRunBS = value; }
EXPORT void jalbetorSetModelDoLondonMethod(int value) { model.doLondon = value; }
EXPORT void jalbetorSetModelDoLondonType1Method(int value) { model.doLondon1 = value; }
EXPORT void jalbetorSetModelDoLondonType2Method(int value) { model.doLondon2 = value; }
EXPORT void jalbetorSetLMType(int value) { model.lmType = value; }
EXPORT void jalbetorSetLMRateW(double value) { model.lmRateW = value; }
EXPORT void jalbetorSetLMNoBootstrap(int value) { model.lmNoBootstrap = value; }
EXPORT void jalbetorSetModelDoIncidenceMethod(int value) { model.doIncidence = value; }
EXPORT void jalbetorSetRDisp(double value) { model.rDisp = value; }
EXPORT void jalbetorSetCILowerBoundPerc(double value) { model.ciLower = value; }
EXPORT void jalbetorSetCIUpperBoundPerc(double value) { model.ciUpper = value; }
EXPORT void jalbetorSetNIterMax(int value) { model.nIterMax = value; }
EXPORT void jalbetorSetStartRandom(int value) { model.startRandom = value; }
EXPORT void jalbetorSetDecimalSeparator(const char *value) { model.decimalSeparator = value && *value ? *value : '.'; }
EXPORT void jalbetorSetListSeparator(const char *value) { model.listSeparator = value && *value ? *value : ','; }

EXPORT void jalbetorSetModelTc(int id, int lhs, double valmain, double rangemin, double rangemax)
{
    if (id >= 1 && id <= MAX_INTERVALS) {
        model.tcLhs[id - 1] = lhs;
        model.tc[id - 1][0] = valmain;
        model.tc[id - 1][1] = rangemin;
        model.tc[id - 1][2] = rangemax;
    }
}

EXPORT void jalbetorSetModelTheta(int index, int value)
{
    if (index >= 1 && index <= MAX_INTERVALS)
        model.theta[index - 1] = value;
}

EXPORT void jalbetorSetModelDelta(int r, int c, int value)
{
    if (r >= 1 && r <= 4 && c >= 1 && c <= MAX_INTERVALS)
        model.delta[r - 1][c - 1] = value;
}
