/*
 * Turns a finished level's stars, collected diamonds, move count and time into a points breakdown,
 * measured against per-level reference values from GetScoreInfo. GetScoreInfo reads a bundled JSON
 * table once. When a level's diamond total is missing, it counts the entities in that level's map
 * file. It stores every result in levelsCached. Preload walks the numbered maps in order to fill
 * that cache up front. The constructor computes all four parts at once, and the properties only
 * read and sum them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

public struct ScoreCalculator
{
    static readonly int PerStarScore         = 1000;
    static readonly int DiamondsTotalScore   = 1000;
    static readonly int WorstMoveCountRange  = 50;
    static readonly int ScorePerMoveCount    = 20;
    static readonly TimeSpan WorstTimeRange  = TimeSpan.FromSeconds(100f);
    static readonly int ScorePerTimeSecond   = 5;

    int scoreStars;
    int scoreDiamonds;
    int scoreMoveCount;
    int scoreTime;

    /// <summary>
    /// Each part is computed on its own: 1000 per star, diamonds scaled to 1000, moves clamped to
    /// 1000 and time clamped to 500. So 3 stars with every other part at its highest value sum to
    /// 3000 + 1000 + 1000 + 500 = 5500.
    /// </summary>
    public ScoreCalculator(int stars, int diamonds, int moveCount, float time, LevelScoreInfo levelStats)
    {
        scoreStars = stars * PerStarScore;

        // Zero or negative MaxDiamonds, such as the -1 left when no count could be derived, awards
        // the full 1000. Example: 3 of 10 diamonds gives 0.3 * 1000 = 300.
        if(levelStats.MaxDiamonds > 0) {
            // The cast keeps the ratio fractional; integer division would turn every partial
            // collection into 0.
            scoreDiamonds = (int)((float)diamonds / levelStats.MaxDiamonds * DiamondsTotalScore);
        }
        else {
            scoreDiamonds = DiamondsTotalScore;
        }

        int bestMoves = levelStats.BestMoveCount;
        int extraMoves = moveCount - bestMoves;
        // Each move over the best count costs 20 points from a base of 50 moves; matching the best
        // gives 50 * 20 = 1000.
        int recelculatedMoves = WorstMoveCountRange - extraMoves;

        // Example: 55 moves against a best of 50 is 5 extra, so (50 - 5) * 20 = 900.
        scoreMoveCount = (recelculatedMoves) * ScorePerMoveCount;
        // Clamped to 0..1000, so fewer moves than the best still give 1000, and 50 or more extra
        // moves give 0.
        scoreMoveCount = Math.Max(0, Math.Min(scoreMoveCount, 1000));

        TimeSpan bestTime = levelStats.BestTime;
        // Seconds over the best time are subtracted from the 100 s allowance, and the (int) cast
        // truncates before the multiply by 5. Example: 30 s against a best of 20 s gives 100 - 10
        // = 90, so 450 points; exactly matching the best gives 500.
        double extraTime = WorstTimeRange.TotalSeconds - (time - bestTime.TotalSeconds);
        scoreTime = (int)extraTime * ScorePerTimeSecond;
        // Clamped to 0..500: full 500 while within 0 s of the allowance minus 100, zero
        // at 100 s or more over the best.
        scoreTime = Math.Max(0, Math.Min(scoreTime, 500));
    }

    #region Level score cache stuff

    /// <summary>
    /// Built on the first cache miss and non-null from then on, even if parsing failed part way, so
    /// the JSON file is read at most once.
    /// </summary>
    static Dictionary<string, LevelScoreInfo> levelsScoreJSON = null;
    /// <summary>
    /// Keeps every answer GetScoreInfo returned, keyed by level name, including the fallback
    /// entries made for levels missing from the table.
    /// </summary>
    static Dictionary<string, LevelScoreInfo> levelsCached = new Dictionary<string, LevelScoreInfo>(500);

    /// <summary>
    /// Loads maps/1, maps/2 and onward, stopping at the first number with no map asset, so levels
    /// past a gap are not cached here. The second GetScoreInfo call for each level is answered from
    /// levelsCached.
    /// </summary>
    public static void Preload()
    {
        int diamondsSum = 0;

        // Old procedural level loading
        for (int i = 1; i < 5000; i++) {
            var levelPath = i.ToString();
            if(Resources.Load<TextAsset>("maps/" + levelPath)) {
                ScoreCalculator.GetScoreInfo(levelPath);
                diamondsSum += ScoreCalculator.GetScoreInfo(levelPath).MaxDiamonds;
            }
            else {
                break;
            }
        }
    }

    /// <summary>
    /// Returns the same LevelScoreInfo instance for a given name on every call, so changes a caller
    /// makes to it persist in the cache.
    /// </summary>
    public static LevelScoreInfo GetScoreInfo(string levelName)
    {
        if(levelsCached.ContainsKey(levelName)) {
            return levelsCached[levelName];
        }

        if(levelsScoreJSON == null) {
            levelsScoreJSON = new Dictionary<string, LevelScoreInfo>(200);
            // A duplicate key or a bad entry throws out of Add or DeserializeJSON. The exception
            // is logged, and the entries read before it are kept.
            try {
                var json = JSONObject.Parse(Resources.Load<TextAsset>("LevelScoreInfo").text);
                foreach (var kv in json) {
                    levelsScoreJSON.Add(kv.Key, LevelScoreInfo.DeserializeJSON(kv.Value.Obj));
                }
            }
            catch (Exception ex) {
                Debug.LogException(ex);
            }
        }
        {
            LevelScoreInfo ret = null;
            if (!levelsScoreJSON.TryGetValue( levelName, out ret )) {
                ret = new LevelScoreInfo();
            }
            // A MaxDiamonds of -1 means the total is derived from the map: one per DIAMOND entity
            // plus MiniGameBase.AvarageDiamondReward per MINIGAME_STARTER. For example, 4 diamonds
            // and 1 starter give 4 plus that reward. An entry taken from levelsScoreJSON is
            // changed in place there too.
            if(ret.MaxDiamonds == -1) {
                TextAsset asset = Resources.Load<TextAsset>("maps/" + levelName);
                if (asset != null) {
                    try {
                        List<LevelData.Entity> entities = LevelLoaderJSON.Load(asset.text).Entities;
                        // Set to 0 before counting, so a load that throws part way leaves the
                        // partial count. A missing map asset leaves the value at -1.
                        ret.MaxDiamonds = 0;
                        for (int i = 0; i < entities.Count; ++i) {
                            var entity = entities[i];
                            if(entity.Type == LevelData.EntityType.DIAMOND) {
                                ret.MaxDiamonds++;
                            }
                            if(entity.Type == LevelData.EntityType.MINIGAME_STARTER) {
                                ret.MaxDiamonds += MiniGames.MiniGameBase.AvarageDiamondReward;
                            }
                        }
                    }
                    catch(System.Exception ex) {
                        Debug.LogException(ex);
                    }
                }
            }
            // Cached even when the derivation failed, so that level is not tried again.
            levelsCached[levelName] = ret;
            return ret;
        }
    }

    #endregion

    public int Score { get { return scoreStars + scoreDiamonds + scoreMoveCount + scoreTime; } }
    public int ScoreStars { get { return scoreStars; } }
    public int ScoreDiamonds { get { return scoreDiamonds; } }
    public int ScoreMoveCount { get { return scoreMoveCount; } }
    public int ScoreTime { get { return scoreTime; } }
}
