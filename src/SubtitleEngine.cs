/*
 * Drives a caption timeline. Process sorts the list by start time and logs overlaps between
 * neighbours, and Step then advances an accumulated clock, firing OnNew when the current caption's
 * window opens and OnEnd when it closes. Only one caption is tracked at a time through
 * _currentIndex, so captions are shown strictly in list order. Process must run before the first
 * Step so that index order matches time order. Both callbacks must be assigned before then,
 * because Step invokes them without checking for null.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class SubtitleEngine
{
    public delegate void NewSubtitleHandler(int id);
    public NewSubtitleHandler OnNew;

    public delegate void EndHandler(int id);
    public EndHandler OnEnd;

    private bool _finished;

    private bool _isDisplaying;
    private int _currentIndex;
    private float _currentTime;

    public struct Subtitle { public string text; public float startTime; public float endTime; public Subtitle(float startTime, float endTime, string text) { this.startTime = startTime; this.endTime = endTime; this.text = text; } };
    private List<Subtitle> _subtitles;

    public SubtitleEngine(List<Subtitle> subtitleData)
    {
        _subtitles = subtitleData;
    }

    public void Process()
    {
        // Sort by start time
        _subtitles.Sort(delegate(Subtitle x, Subtitle y)
        {
            return x.startTime.CompareTo(y.startTime);
        });

        // Verify
        for (int i = 0; i < _subtitles.Count; ++i)
        {
            if (i + 1 >= _subtitles.Count)
                break;

            Subtitle next = _subtitles[i + 1];
            // Only adjacent pairs are compared. For example, 1–3s followed by 2.5–4s is logged,
            // but the list itself is left unchanged.
            if (next.startTime < _subtitles[i].endTime)
            {
                Debug.LogErrorFormat("Subtitle (start: {0}  end: {1}  text: \"{2}\")\noverlaps subtitle (start: {3}  end: {4}  text: \"{5}\")",
                    _subtitles[i].startTime, _subtitles[i].endTime, _subtitles[i].text,
                    _subtitles[i + 1].startTime, _subtitles[i + 1].endTime, _subtitles[i + 1].text);
            }
        }
    }

    public void AddSubtitle(float startTime, float endTime, string text)
    {
        _subtitles.Add(new Subtitle(startTime, endTime, text));
    }

    public string GetText(int id)
    {
        return _subtitles[id].text;
    }

    public int GetSubtitleCount()
    {
        return _subtitles.Count;
    }

    public void Step(float deltaTime)
    {
        if (_finished)
            return;

        _currentTime += deltaTime;

        // Both comparisons are strict, so a caption starting at 0 opens only once the clock has
        // moved past 0.
        bool hasPassedStart = _subtitles[_currentIndex].startTime < _currentTime;
        bool hasPassedEnd = _subtitles[_currentIndex].endTime < _currentTime;

        if (!hasPassedStart)
            return;
        
        if (_isDisplaying)
        {
            if (hasPassedEnd)
            {
                OnEnd(_currentIndex);

                if (_currentIndex + 1 < _subtitles.Count)
                    _currentIndex++;
                else
                    _finished = true;

                _isDisplaying = false;

                // These are recomputed for the new index so that a caption whose start already
                // passed opens in this same call rather than one frame later. After _finished is
                // set, the index stays on the last caption, which has already ended, and the check
                // below keeps it from reopening.
                hasPassedStart = _subtitles[_currentIndex].startTime < _currentTime;
                hasPassedEnd = _subtitles[_currentIndex].endTime < _currentTime;
            }
        }

        if (!_isDisplaying)
        {
            // A caption whose whole window passed within one step still opens, and ends on the
            // next step, so the captions after it are reached.
            if (hasPassedStart && !_finished)
            {
                _isDisplaying = true;
                OnNew(_currentIndex);
            }
        }
    }
}
