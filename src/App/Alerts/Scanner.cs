/*
 * Classifies a file by running up to three engine passes in turn. Each pass turns the file into
 * text lines, sends them to a chat client, and parses a verdict and score from the reply.
 * ScanAsync may first wait on a shared result cache, then calls ScanEngineAsync for engines 0, 1
 * and 2 in order. It stops early when a detected score reaches the threshold; otherwise it picks
 * the strongest detection and stores it through SaveResult when the detections form an unbroken
 * run from engine 0. All settings and the result cache are read from FileClassifier statics, and
 * progress text goes to the optional callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Features; // For PeFile
using static App.Text.StringDecoder;

namespace App.Alerts
{
    /// <summary>
    /// Holds no fields of its own; every method is static and reads shared settings and tables
    /// through FileClassifier and SqlDataAccess.
    /// </summary>
    internal class Scanner
    {
        /// <summary>
        /// Result of scanning a file with one engine
        /// </summary>
        internal class ScanResult
        {
            /// <summary>
            /// Signed score: positive or negative by verdict after parsing, the stored signed value
            /// on a database hit, ±95 on the cache shortcut, and -2500 on the threshold bail-out in
            /// ScanAsync.
            /// </summary>
            internal int Stage { get; set; }
            internal string? Verdict { get; set; }
            internal int Score { get; set; }
            /// <summary>
            /// Typed as object so it can hold DBNull.Value when there is no name, which SaveResult
            /// hands straight to the database call.
            /// </summary>
            internal object? ThreatName { get; set; }
            internal object? Signature { get; set; }
            internal string? Family { get; set; }
            internal string? Details { get; set; }
            /// <summary>
            /// Copied from the probe or cache method (-1 when neither answered); for PE files it
            /// decides which extra block of prompt lines is appended, and Kind -1 adds none.
            /// </summary>
            internal int Kind { get; set; }
            /// <summary>
            /// Copied from the probe or cache threshold value, -1 when neither produced one.
            /// </summary>
            internal double Confidence { get; set; }
            /// <summary>
            /// Set true on a stored database hit and on the cache shortcut regardless of magnitude,
            /// and after parsing only when Score is at least 50.
            /// </summary>
            internal bool IsDetected { get; set; }
            /// <summary>
            /// Estimated prompt token count plus the value from GetDelayMs for the current mode and
            /// priorities.
            /// </summary>
            internal int Rank { get; set; }
            /// <summary>
            /// Estimated token count of the engine's raw reply.
            /// </summary>
            internal int Index { get; set; }
            /// <summary>
            /// Initialized only by ScanEngineAsync; a ScanResult built with a plain constructor
            /// leaves this null.
            /// </summary>
            internal List<string> Lines { get; set; }
            /// <summary>
            /// Set only when a scan stops early or throws, to say why; stays null when the engine
            /// ran and was parsed.
            /// </summary>
            internal string? RawOutput { get; set; }
        }

        /// <summary>
        /// Runs the scan engines in turn and records the strongest detection
        /// </summary>
        internal static async Task<(ScanResult DetectionInfo, int Method)> 
         ScanAsync(int mode, string filePath, string key, string lookupKey, string details, long fileSize, string label, double threshold, Action<string>? notifyCallback = null)
        {
            (int Method, double SuspiciousThreshold, List<Tuple<int, int>> DetectionDetails) wlcResult = (-1, -1d, new List<Tuple<int, int>>());
            // The cache path is used only for paths FileClassifier accepts by suffix, and never in
            // mode 2.
            bool useCache = FileClassifier.EndsWithCommonSuffix(filePath);

            // Mode 2 looks results up by lookupKey instead of key and size, so cached results
            // keyed by key do not apply.
            if (mode == 2)
            {
                useCache = false;
            }

            if (useCache)
            {
                // A returned Method of -1 means the probe gave no answer, which triggers the
                // polling loop below.
                wlcResult = HealthProbe.TryProbe(false, filePath, key, fileSize);

                if (wlcResult.Method == -1)
                {
                    // Polls the shared cache up to 30 times, 2 seconds apart, so this can wait
                    // about 60 seconds. Only entries whose first item is 0 or 1 are accepted, and
                    // the probe's detection list is kept.
                    for (int i = 0; i < 30; i++)
                    {
                        // Use cached result
                        if (FileClassifier.ResultCache.TryGetValue(key, out var cached) && (cached.Item1 == 0 || cached.Item1 == 1))
                        {
                            wlcResult = (cached.Item1, cached.Item2, wlcResult.DetectionDetails);
                            break;
                        }

                        await Task.Delay(2000);
                    }
                }
            }

            // Verify threshold
            if (FileClassifier.NeutralThreshold < 2500)
            {
                // Reached only when NeutralThreshold is below 2500. No engine runs, and the caller
                // gets an undetected result with Stage -2500 and method -1 that carries any probe
                // or cache values found.
                notifyCallback?.Invoke(LookupString1392());

                // Return immediately
                ScanResult timeoutResult = new ScanResult
                {
                    Kind = wlcResult.Method,
                    Confidence = wlcResult.SuspiciousThreshold,
                    Stage = -2500,
                    Verdict = GetString330(),
                    Score = 0,
                    Family = LookupString1393(),
                    Details = details ?? GetString330(),
                    IsDetected = false,
                    RawOutput = LookupString1394()
                };

                return (timeoutResult, -1);
            }

            // Collects (engine index, Stage) for each engine that detected, in the order the
            // engines ran; SaveResult stores this list.
            var detectionDetailsList = new List<Tuple<int, int>>();
            // Set by any engine exception. It blocks the final save and the save on engine 1's
            // early return.
            bool hasProcessingErrors = false;

            ScanResult firstResult = null;
            try
            {
                // Engines run strictly one after another: each pass is awaited before the next
                // starts.
                firstResult = await Task.Run(() => ScanEngineAsync(0, mode, filePath, key, lookupKey, details, fileSize, label, wlcResult, useCache));

                if (firstResult.IsDetected)
                {
                    detectionDetailsList.Add(Tuple.Create(0, firstResult.Stage));

                    // The threshold is compared with the absolute score. With threshold 80 and
                    // Score 85, the result is saved and returned as method 0, and engines 1 and 2
                    // never run.
                    if (Math.Abs(firstResult.Score) >= threshold)
                    {
                        notifyCallback?.Invoke($"{LookupString1395()}{firstResult.Verdict}{LookupString1396()}{firstResult.Score}{LookupString1397()}");
                        SaveResult(firstResult, mode, detectionDetailsList, filePath, key, lookupKey, fileSize, label, useCache);
                        return (firstResult, 0);
                    }

                    notifyCallback?.Invoke($"{LookupString1399()}{firstResult.Score}{LookupString1400()}{firstResult.Verdict}{LookupString1401()}{threshold}{LookupString1402()}");
                }
                else
                {
                    notifyCallback?.Invoke(LookupString1403());
                }
            }
            catch (Exception ex)
            {
                hasProcessingErrors = true;
                notifyCallback?.Invoke(string.Concat(LookupString1404(), ex.Message, LookupString1405()));
            }

            // If engine 0 threw, firstResult is null and a fresh undetected ScanResult is carried
            // until a later engine detects.
            ScanResult selectedResult = firstResult;
            if (selectedResult == null)
            {
                selectedResult = new ScanResult();
                selectedResult.IsDetected = false;
            }
            // Stays 0 unless a later engine's result is selected.
            int methodUsed = 0;

            ScanResult secondResult = null;
            try
            {
                // Runs even when engine 0 detected below the threshold, so a weak first detection
                // does not end the scan.
                secondResult = await Task.Run(() => ScanEngineAsync(1, mode, filePath, key, lookupKey, details, fileSize, label, wlcResult, useCache));

                if (secondResult.IsDetected)
                {
                    detectionDetailsList.Add(Tuple.Create(1, secondResult.Stage));
                    selectedResult = secondResult;
                    methodUsed = 1;

                    if (Math.Abs(secondResult.Score) >= threshold)
                    {
                        notifyCallback?.Invoke($"{LookupString1395()}{secondResult.Verdict}{LookupString1396()}{secondResult.Score}{LookupString1406()}");

                        // If engine 0 threw earlier, this strong result is still returned but not
                        // stored.
                        if (!hasProcessingErrors)
                        {
                            SaveResult(secondResult, mode, detectionDetailsList, filePath, key, lookupKey, fileSize, label, useCache);
                        }
                        else
                        {
                            notifyCallback?.Invoke(LookupString1398());
                        }

                        return (secondResult, 1);
                    }

                    notifyCallback?.Invoke($"{LookupString1407()}{secondResult.Score}{LookupString1400()}{secondResult.Verdict}{LookupString1401()}{threshold}{LookupString1408()}");
                }
                else
                {
                    notifyCallback?.Invoke(LookupString1409());
                }
            }
            catch (Exception ex)
            {
                hasProcessingErrors = true;
                notifyCallback?.Invoke(string.Concat(LookupString1410(), ex.Message, LookupString1411()));
            }

            ScanResult thirdResult = null;
            try
            {
                thirdResult = await Task.Run(() => ScanEngineAsync(2, mode, filePath, key, lookupKey, details, fileSize, label, wlcResult, useCache));

                if (thirdResult.IsDetected)
                {
                    detectionDetailsList.Add(Tuple.Create(2, thirdResult.Stage));
                    selectedResult = thirdResult;
                    methodUsed = 2;

                    // Find the result with the highest confidence (absolute value of the score)
                    var potentialResults = new List<(double Confidence, ScanResult Result, int Method)>();

                    // Only detected results enter the comparison; engine 2 is always added because
                    // this branch requires its detection.
                    if (firstResult?.IsDetected ?? false)
                        potentialResults.Add((Math.Abs(firstResult.Score), firstResult, 0));

                    if (secondResult?.IsDetected ?? false)
                        potentialResults.Add((Math.Abs(secondResult.Score), secondResult, 1));

                    potentialResults.Add((Math.Abs(thirdResult.Score), thirdResult, 2));

                    // Ranks by absolute score. With engine 0 at 90 and engine 2 at 70, engine 0's
                    // result is chosen even though engine 2 ran last.
                    double bestConfidence = potentialResults.Max(r => r.Confidence);

                    // Tie-breaker: prefer the second engine, then the first, then the third
                    var allWithBestConfidence = potentialResults
                        .Where(r => r.Confidence == bestConfidence)
                        .OrderBy(r => r.Method switch
                        {
                            1 => 0,
                            0 => 1,
                            2 => 2,
                            _ => 3
                        })
                        .ToList();

                    selectedResult = allWithBestConfidence.First().Result;
                    methodUsed = allWithBestConfidence.First().Method;

                    notifyCallback?.Invoke($"{LookupString1412()}{thirdResult.Score}{LookupString1400()}{thirdResult.Verdict}{LookupString1413()}{selectedResult.Verdict}{LookupString1396()}{selectedResult.Score}{LookupString1414()}{methodUsed}{LookupString1415()}");
                }
                else if (secondResult?.IsDetected ?? false)
                {
                    // When engine 2 did not detect, engine 1 is preferred over engine 0 without
                    // comparing scores, so engine 1 wins even with a lower score.
                    selectedResult = secondResult;
                    methodUsed = 1;
                    notifyCallback?.Invoke($"{LookupString1416()}{selectedResult.Verdict}{LookupString1396()}{selectedResult.Score}{LookupString1414()}{methodUsed}{LookupString1417()}");
                }
                else if (firstResult?.IsDetected ?? false)
                {
                    selectedResult = firstResult;
                    methodUsed = 0;
                    notifyCallback?.Invoke($"{LookupString1416()}{selectedResult.Verdict}{LookupString1396()}{selectedResult.Score}{LookupString1414()}{methodUsed}{LookupString1417()}");
                }
                else
                {
                    notifyCallback?.Invoke(LookupString1418());
                }
            }
            catch (Exception ex)
            {
                hasProcessingErrors = true;
                notifyCallback?.Invoke(string.Concat(LookupString1419(), ex.Message, LookupString1417()));

                // The same fallback order applies when engine 2 threw: engine 1 first, then engine
                // 0.
                if (secondResult?.IsDetected ?? false)
                {
                    selectedResult = secondResult;
                    methodUsed = 1;
                    notifyCallback?.Invoke($"{LookupString1395()}{selectedResult.Verdict}{LookupString1396()}{selectedResult.Score}{LookupString1414()}{methodUsed}{LookupString1420()}");
                }
                else if (firstResult?.IsDetected ?? false)
                {
                    selectedResult = firstResult;
                    methodUsed = 0;
                    notifyCallback?.Invoke($"{LookupString1395()}{selectedResult.Verdict}{LookupString1396()}{selectedResult.Score}{LookupString1414()}{methodUsed}{LookupString1420()}");
                }
                else
                {
                    notifyCallback?.Invoke(LookupString1421());
                }
            }

            // True only when the detections form an unbroken run from engine 0: {0}, {0,1} or
            // {0,1,2}. For example, engines 0 and 2 detecting while engine 1 does not gives {0,2},
            // which fails, and an empty list also fails.
            bool isConsistent =
                (detectionDetailsList.Count == 1 && detectionDetailsList.Any(d => d.Item1 == 0)) ||
                (detectionDetailsList.Count == 2 && detectionDetailsList.Any(d => d.Item1 == 0) && detectionDetailsList.Any(d => d.Item1 == 1)) ||
                (detectionDetailsList.Count == 3 && detectionDetailsList.Any(d => d.Item1 == 0) && detectionDetailsList.Any(d => d.Item1 == 1) && detectionDetailsList.Any(d => d.Item1 == 2));

            // Record the detection details if the engines agree
            if (!hasProcessingErrors && selectedResult.IsDetected && isConsistent)
            {
                // Reached only when no engine hit the threshold; the chosen result is stored with
                // the full detection list.
                SaveResult(selectedResult, mode, detectionDetailsList, filePath, key, lookupKey, fileSize, label, useCache);
                notifyCallback?.Invoke($"{LookupString1422()}{methodUsed}{LookupString1417()}");
            }
            else
            {
                // Errors take precedence as the reason, then lack of any detection, then an
                // inconsistent engine pattern.
                string reason = hasProcessingErrors ? LookupString1425() : !selectedResult.IsDetected ? LookupString1424() : LookupString1423();
                notifyCallback?.Invoke(string.Concat(LookupString1426(), reason, LookupString1417()));
            }

            // The selected result is returned whether or not it was saved.
            return (selectedResult, methodUsed);
        }

        /// <summary>
        /// Stores a detected result in the database
        /// </summary>
        private static void SaveResult(ScanResult result, int mode, List<Tuple<int, int>> detectionDetails, string filePath, string key, string lookupKey, long fileSize, string label, bool useCache)
        {
            // Only detected results in mode 0 or 1 are stored; mode 2 results are never written
            // here.
            if (result.IsDetected)
            {
                if (mode == 0 || mode == 1)
                {
                    string fileName = Path.GetFileName(filePath);
                    // The user profile folder is swapped for the GetString733 text. string.Replace
                    // is ordinal and case-sensitive, so a path with different casing is left
                    // unchanged.
                    string processPath = filePath.Replace(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), GetString733());

                    if (!useCache)
                    {
                        // Without the cache, a full row is written with fixed values for the other
                        // columns; a null ThreatName or Signature becomes DBNull.Value and a null
                        // Family becomes an empty string.
                        SqlDataAccess.SavePage(0, null, 0, fileName, processPath, key, result.Details ?? string.Empty, fileSize, -1, GetString734(), 0, 0, null, null, string.Empty, detectionDetails, 0, 0, result.ThreatName ?? DBNull.Value, result.Signature ?? DBNull.Value, result.Family ?? string.Empty);
                        return;
                    }

                    // With the cache, only the key, size, detection pairs and names are passed on.
                    SqlDataAccess.SavePageRanges(key, fileSize, detectionDetails, result.ThreatName ?? DBNull.Value, result.Signature ?? DBNull.Value, result.Family ?? string.Empty);
                }
            }
        }

        /// <summary>
        /// Scans a file with one engine and parses its verdict
        /// </summary>
        internal static async Task<ScanResult> ScanEngineAsync(int engineIndex, int mode, string filePath, string key, string lookupKey, string details, long fileSize, string label, (int Method, double SuspiciousThreshold, List<Tuple<int, int>> DetectionDetails) wlcResult, bool useCache)
        {
            // Create detection information object
            ScanResult DetectionInfo = new ScanResult
            {
                Lines = new List<string>(),
                Kind = wlcResult.Method,
                Confidence = wlcResult.SuspiciousThreshold,
                ThreatName = DBNull.Value,
                Signature = DBNull.Value
            };

            // Check if file still exists
            if (!File.Exists(filePath))
            {
                // Each early return below leaves IsDetected false and Score 0, with only RawOutput
                // set, so ScanAsync treats it as no detection.
                DetectionInfo.RawOutput = LookupString1365();
                return DetectionInfo;
            }

            if (!FileClassifier.ValidationEnabled)
            {
                DetectionInfo.RawOutput = LookupString1366();
                return DetectionInfo;
            }

            string processName = Path.GetFileName(filePath);
            string fileExt = Path.GetExtension(filePath).ToLower();
            string userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            // Same profile-folder rewrite as in SaveResult; the rewritten path appears in the mode
            // 2 and mode 1 prompt headers.
            string processPath = filePath.Replace(userProfile, GetString733());

            // Validate file size
            if (fileSize == 0)
            {
                // The size checks use the caller's fileSize, not a fresh reading of the file.
                DetectionInfo.RawOutput = LookupString1367();
                return DetectionInfo;
            }

            if (fileSize > FileClassifier.MaxFileSizeBytes)
            {
                DetectionInfo.RawOutput = LookupString1368();
                return DetectionInfo;
            }

            if (mode == 0 || mode == 1)
            {
                // The table depends on useCache, which matches the split between the two save
                // calls in SaveResult.
                string table = useCache ? FileClassifier.PageStatsTable : FileClassifier.PagesTable;
                // A signed value is stored per engine, and 0 means nothing is stored. For example,
                // -80 gives the LookupString1369 verdict, Score 80 and Stage -80, and counts as
                // detected even though it is below 50.
                int storedValue = FileClassifier.LookupValueForKind(table, key, fileSize, engineIndex);

                if (storedValue != 0)
                {
                    var stored = SqlDataAccess.LoadPageTexts(table, key, fileSize);
                    DetectionInfo.Verdict = storedValue > 0 ? LookupString1370() : LookupString1369();
                    DetectionInfo.Score = Math.Abs(storedValue);
                    DetectionInfo.Family = stored.Item3 ?? LookupString1371();
                    DetectionInfo.Details = details;
                    DetectionInfo.ThreatName = !string.IsNullOrEmpty(stored.Item1) ? stored.Item1 : DBNull.Value;
                    DetectionInfo.Signature = !string.IsNullOrEmpty(stored.Item2) ? stored.Item2 : DBNull.Value;
                    DetectionInfo.IsDetected = true;
                    DetectionInfo.Stage = storedValue;
                    return DetectionInfo;
                }

                if (useCache)
                {
                    DetectionInfo.Kind = wlcResult.Method;
                    DetectionInfo.Confidence = wlcResult.SuspiciousThreshold;

                    // Cache shortcut for the GetString153 extension when the probe or cache gave a
                    // method: the fixed score is 95, and Stage is 95 for method 1 and -95
                    // otherwise (method 0).
                    if (fileExt.Equals(GetString153()) && wlcResult.Method != -1)
                    {
                        DetectionInfo.Verdict = wlcResult.Method == 1 ? LookupString1370() : LookupString1369();
                        DetectionInfo.Score = 95;
                        DetectionInfo.Family = $"{LookupString1372()}{processName}{LookupString1373()}{DetectionInfo.Verdict}{GetString32()}";
                        DetectionInfo.Stage = wlcResult.Method == 1 ? 95 : -95;
                        DetectionInfo.IsDetected = true;
                        DetectionInfo.Details = details;
                        return DetectionInfo;
                    }
                }
            }
            else if (mode == 2)
            {
                string table = FileClassifier.KeyedPagesTable;
                // Mode 2 looks up by lookupKey alone, without the file size.
                int storedValue = FileClassifier.LookupValueByKey(table, lookupKey, engineIndex);

                if (storedValue != 0)
                {
                    var stored = SqlDataAccess.LoadTextsByKey(table, lookupKey);
                    DetectionInfo.Verdict = storedValue > 0 ? LookupString1370() : LookupString1369();
                    DetectionInfo.Score = Math.Abs(storedValue);
                    DetectionInfo.Family = stored.Item3 ?? LookupString1371();
                    DetectionInfo.Details = details;
                    DetectionInfo.ThreatName = !string.IsNullOrEmpty(stored.Item1) ? stored.Item1 : DBNull.Value;
                    DetectionInfo.Signature = !string.IsNullOrEmpty(stored.Item2) ? stored.Item2 : DBNull.Value;
                    DetectionInfo.IsDetected = true;
                    DetectionInfo.Stage = storedValue;
                    return DetectionInfo;
                }
            }

            if (mode == 2)
            {
                // The mode 2 prompt is only a header with the path, label and lookupKey; the
                // file's contents are not read.
                DetectionInfo.Lines.AddRange(new List<string>
                {
                    LookupString1374(),
                    GetString515(),
                    LookupString1375() + processPath,
                    LookupString1376() + label,
                    LookupString1377() + lookupKey,
                    GetString515()
                });
            }
            else if (mode == 0)
            {
                // && binds tighter than ||, so a non-PE file is always rejected, and a PE file is
                // rejected only when it is neither a supported DLL nor has the GetString91
                // extension.
                if (!PeFile.IsPEFile(filePath) || !DllChecker.IsSupportedDllFile(filePath) && !fileExt.Equals(GetString91()))
                {
                    DetectionInfo.RawOutput = LookupString1378();
                    return DetectionInfo;
                }

                // The report list replaces Lines entirely, and the extractor is disposed before
                // the engine call.
                using (var extractor = new PeFeatureExtractor(filePath, key, fileSize, FileClassifier.MediumPriority, FileClassifier.HighPriority, FileClassifier.UrgentPriority))
                {
                    DetectionInfo.Lines = extractor.GetReport();
                }
            }
            else if (mode == 1)
            {
                // The whole file is read, then the first 15000 characters are kept; a
                // 40000-character file sends 15000, and a 9000-character file is sent whole.
                string content = File.ReadAllText(filePath);
                string reducedContent = content.Length > 15000 ? content.Substring(0, 15000) : content;

                DetectionInfo.Lines.AddRange(new List<string>
                {
                    GetString1133(),
                    GetString515(),
                    GetString1134() + processPath,
                    LookupString1379() + fileExt,
                    GetString1136() + key,
                    $"{GetString1137()}{fileSize}",
                    GetString515(),
                    LookupString1380(),
                    GetString515(),
                    reducedContent,
                    GetString515(),
                    LookupString1381(),
                    GetString515()
                });
            }
            else
            {
                // Any other mode returns without calling an engine.
                DetectionInfo.RawOutput = LookupString1382();
                return DetectionInfo;
            }

            try
            {
                // An empty line list skips the engine call, leaving the result undetected with
                // RawOutput null.
                if (DetectionInfo.Lines.Count > 0)
                {
                    if (mode == 0 || mode == 1)
                    {
                        // The Kind 1 and Kind 0 blocks differ only in their fourth line; Kind -1
                        // or any other value adds nothing.
                        if (FileClassifier.IsPortableExecutable(filePath))
                        {
                            if (DetectionInfo.Kind == 1)
                            {
                                DetectionInfo.Lines.Add(LookupString1383());
                                DetectionInfo.Lines.Add(GetString515());
                                DetectionInfo.Lines.Add(LookupString1384());
                                DetectionInfo.Lines.Add(GetString515());
                                DetectionInfo.Lines.Add(LookupString1385());
                                DetectionInfo.Lines.Add(GetString515());
                                DetectionInfo.Lines.Add(LookupString1386());
                                DetectionInfo.Lines.Add(GetString515());
                            }
                            else if (DetectionInfo.Kind == 0)
                            {
                                DetectionInfo.Lines.Add(LookupString1383());
                                DetectionInfo.Lines.Add(GetString515());
                                DetectionInfo.Lines.Add(LookupString1384());
                                DetectionInfo.Lines.Add(GetString515());
                                DetectionInfo.Lines.Add(LookupString1385());
                                DetectionInfo.Lines.Add(GetString515());
                                DetectionInfo.Lines.Add(LookupString1387());
                                DetectionInfo.Lines.Add(GetString515());
                            }
                        }

                        // Hidden files and names FileClassifier treats as versioned assembly names
                        // get an extra block listing which of the two applied.
                        bool isHidden = (File.GetAttributes(filePath) & FileAttributes.Hidden) == FileAttributes.Hidden;
                        bool isVersioned = FileClassifier.IsVersionedAssemblyName(filePath);

                        if (isHidden | isVersioned)
                        {
                            DetectionInfo.Lines.Add(LookupString1388());
                            DetectionInfo.Lines.Add(GetString515());

                            if (isHidden)
                            {
                                DetectionInfo.Lines.Add(LookupString1389());
                            }

                            if (isVersioned)
                            {
                                DetectionInfo.Lines.Add(LookupString1390());
                            }

                            DetectionInfo.Lines.Add(GetString515());
                        }

                        // The signature lines are appended to Lines, and the record returned
                        // overwrites the caller's details; in mode 2 this step is skipped and
                        // Details stays null.
                        DetectionInfo.Details = BuildSignatureReport(filePath, DetectionInfo.Lines);
                    }

                    string prompt = string.Join(GetString735(), DetectionInfo.Lines);
                    // For example, a 3900-character prompt gives 1000 estimated tokens, to which
                    // GetDelayMs's value is added.
                    DetectionInfo.Rank = EstimateTokens(prompt) + GetDelayMs(mode, FileClassifier.MediumPriority, FileClassifier.UrgentPriority);

                    // RunEngineAsync returns a fixed text instead of throwing when the completion
                    // fails, so parsing still runs on that text.
                    string finalResultCode = await RunEngineAsync(engineIndex, mode, filePath, fileExt, prompt);
                    DetectionInfo.Index = EstimateTokens(finalResultCode);

                    // Parse result for verdict, score, threat name and signature
                    var parseResult = ParseEngineOutput(finalResultCode);
                    DetectionInfo.Verdict = parseResult.Item1;
                    DetectionInfo.Score = parseResult.Item2;
                    DetectionInfo.ThreatName = parseResult.Item3;
                    DetectionInfo.Signature = parseResult.Item4;

                    DetectionInfo.Family = finalResultCode;
                    // Detection depends only on the score reaching 50; the sign of Stage comes
                    // from the verdict. Score 72 with the GetString740 verdict gives IsDetected
                    // true and Stage -72.
                    DetectionInfo.IsDetected = DetectionInfo.Score >= 50;
                    DetectionInfo.Stage = string.Equals(DetectionInfo.Verdict, GetString740(), StringComparison.OrdinalIgnoreCase) ? -DetectionInfo.Score : DetectionInfo.Score;
                }
            }
            catch (Exception ex)
            {
                // Covers failures such as int.Parse in ParseEngineOutput. Fields assigned before
                // the throw are kept, and IsDetected stays false if its assignment was not
                // reached.
                DetectionInfo.RawOutput = LookupString1391() + ex.Message;
            }

            return DetectionInfo;
        }

        /// <summary>
        /// Approximates tokens as characters divided by 3.9, rounded up: 100 characters gives
        /// 25.64, which rounds to 26, and an empty string gives 0.
        /// </summary>
        internal static int EstimateTokens(string text)
        {
            try
            {
                return (int)Math.Ceiling(text.Length / 3.9);
            }
            catch (Exception)
            {
                // A null text throws on Length and ends here, so callers receive -1.
                return -1;
            }
        }

        internal static int CountTokens(IEnumerable<string> lines)
        {
            // The Environment.NewLine separators are counted as characters too.
            return EstimateTokens(string.Join(Environment.NewLine, lines));
        }

        /// <summary>
        /// Mode 0: a level outside 0 to 2 gives 1900; otherwise tier 0 gives 750, tier 2 gives 2400
        /// and any other tier 1900. Modes 1 and 2: 750 only for a level of 0 to 2 with tier 2, else
        /// 670. Any other mode gives 0.
        /// </summary>
        internal static int GetDelayMs(int mode, int level, int tier)
        {
            if (mode == 0)
            {
                if (level < 0 || level > 2)
                {
                    return 1900;
                }

                switch (tier)
                {
                    case 0:
                        return 750;
                    case 2:
                        return 2400;
                    default:
                        return 1900;
                }
            }

            if (mode == 1 || mode == 2)
            {
                return level >= 0 && level <= 2 && tier == 2 ? 750 : 670;
            }

            return 0;
        }

        /// <summary>
        /// Sends the collected file information to the chat engine and returns its answer
        /// </summary>
        internal static async Task<string> RunEngineAsync(int modelId, int mode, string filePath, string extension, string content)
        {
            // Constructing the client is outside the try, so an exception there reaches the
            // caller; the client is disposed after the completion returns.
            using (var client = new ChatClient())
            {
                // Sends a single message with zero temperature and a cap of 8192 tokens; the
                // engine index is the model id and the mode is the instruction type.
                var request = new ChatRequest
                {
                    ModelId = modelId,
                    InstructionType = mode,
                    UserSkillLevel = FileClassifier.MediumPriority,
                    VerdictType = FileClassifier.UrgentPriority,
                    FilePath = filePath,
                    Extension = extension,
                    Messages = new List<ChatMessage>
                    {
                        new ChatMessage { Role = LookupString1427(), Content = content }
                    },
                    Temperature = 0d,
                    MaxTokens = 8192
                };

                // A failed completion is written to the console and replaced by the fixed
                // LookupString1364 text.
                try
                {
                    return await client.CompleteAsync(request);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(LookupString1428() + ex.Message);
                    return LookupString1364();
                }
            }
        }

        internal static (string, int, object, object) ParseEngineOutput(string output)
        {
            // Splits on CR and LF, drops empty lines, and strips leading dashes, spaces and tabs,
            // so a line "  - x" becomes "x" before the lines are rejoined with GetString735.
            string normalized = string.Join(GetString735(), output
                .Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.TrimStart('-', ' ', '\t')));

            string pattern = GetString736();
            // The match ignores case, and Multiline makes any ^ and $ in the pattern match at each
            // line break of the normalized text.
            Match match = Regex.Match(normalized, pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);

            if (match.Success)
            {
                string verdict = match.Groups[GetString737()].Value.Replace(GetString738(), GetString515()).Trim();
                // int.Parse throws on an empty, non-numeric or overflowing group value;
                // ScanEngineAsync catches this.
                int score = int.Parse(match.Groups[GetString739()].Value);
                object threatName = DBNull.Value;
                object signature = DBNull.Value;

                // Threat name and signature are read only for the GetString740 verdict, and each
                // is cut to 100 characters: a 130-character value keeps its first 100.
                if (verdict.Equals(GetString740(), StringComparison.OrdinalIgnoreCase))
                {
                    if (match.Groups[GetString741()].Success)
                    {
                        string value = match.Groups[GetString741()].Value.Trim().Replace(GetString738(), GetString515());
                        threatName = value.Length > 100 ? value.Substring(0, 100) : value;
                    }

                    if (match.Groups[GetString742()].Success)
                    {
                        string value = match.Groups[GetString742()].Value.Trim().Replace(GetString738(), GetString515());
                        signature = value.Length > 100 ? value.Substring(0, 100) : value;
                    }
                }

                return (verdict, score, threatName, signature);
            }

            // With no match, the score is 0, so ScanEngineAsync marks the result undetected.
            return (GetString330(), 0, DBNull.Value, DBNull.Value);
        }

        /// <summary>
        /// Appends lines to the caller's list and returns the raw record, which ScanEngineAsync
        /// stores as Details.
        /// </summary>
        internal static string BuildSignatureReport(string filePath, List<string> lines)
        {
            try
            {
                // Paths without a document extension get a short notice and an empty return value.
                if (!FileClassifier.HasDocumentExtension(filePath))
                {
                    lines.Add(GetString743());
                    lines.Add(GetString515());
                    lines.Add(GetString744());
                    return string.Empty;
                }

                string record = AssemblyNameFilter.GetHashRecord(filePath, true);

                // Handle file error
                if (record.Equals(GetString512()))
                {
                    // The error record is returned unchanged, so it becomes Details.
                    lines.Add(GetString743());
                    lines.Add(GetString515());
                    lines.Add(GetString745());
                    return GetString512();
                }

                string sha256 = string.Empty;
                string signer = string.Empty;
                string issuer = string.Empty;
                string signatureStatus = string.Empty;

                // A '|'-separated record: field 0 goes to sha256, 1 to signer, 3 to
                // signatureStatus and 5 to issuer. Missing fields stay empty.
                string[] parts = string.IsNullOrEmpty(record) ? Array.Empty<string>() : record.Split(new[] { '|' }, StringSplitOptions.None);

                if (parts.Length != 0)
                {
                    sha256 = parts[0];
                }

                if (parts.Length > 1)
                {
                    signer = parts[1];
                }

                if (parts.Length > 3)
                {
                    signatureStatus = parts[3];
                }

                if (parts.Length > 5)
                {
                    issuer = parts[5];
                }

                if (string.IsNullOrEmpty(record))
                {
                    // Only an empty record reaches here: a null record throws at the Equals check
                    // above and lands in the catch.
                    lines.Add(GetString743());
                    lines.Add(GetString515());
                    lines.Add(GetString746());
                }
                else if (signatureStatus.Equals(GetString316()))
                {
                    // When the status equals GetString316, the signer, issuer and hash are listed
                    // without a status line; any other status is listed first.
                    lines.Add(GetString743());
                    lines.Add(GetString515());
                    lines.Add(GetString747());
                    lines.Add(GetString748() + signer);
                    lines.Add(GetString749() + issuer);
                    lines.Add(GetString750() + sha256);
                }
                else
                {
                    lines.Add(GetString743());
                    lines.Add(GetString515());
                    lines.Add(GetString751() + signatureStatus);
                    lines.Add(GetString748() + signer);
                    lines.Add(GetString749() + issuer);
                    lines.Add(GetString750() + sha256);
                }

                return record;
            }
            catch (Exception)
            {
                // Lines added before the failure stay in the caller's list, and Details becomes an
                // empty string.
                return string.Empty;
            }
        }
    }
}
