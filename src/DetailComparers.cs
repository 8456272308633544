/*
 * Provides shared comparers that order DetailPool.StaticDetailInfo by rightBoundPosition or by
 * leftBoundPosition alone, so a sorted list can be binary-searched with a probe that has only that
 * one bound set.
 */
using System;
using System.Collections.Generic;

public static class DetailComparers
{
    /// <summary>
    /// Stateless, so these single instances are reused by every caller.
    /// </summary>
    public static readonly IComparer<DetailPool.StaticDetailInfo> ByRightSide = new RightSideDetailInfoComparer();
    public static readonly IComparer<DetailPool.StaticDetailInfo> ByLeftSide = new LeftSideDetailInfoComparer();

    public class RightSideDetailInfoComparer : IComparer<DetailPool.StaticDetailInfo>
    {
        public int Compare(DetailPool.StaticDetailInfo x, DetailPool.StaticDetailInfo y)
        {
            return x.rightBoundPosition.CompareTo(y.rightBoundPosition);
        }
    }

    public class LeftSideDetailInfoComparer : IComparer<DetailPool.StaticDetailInfo>
    {
        public int Compare(DetailPool.StaticDetailInfo x, DetailPool.StaticDetailInfo y)
        {
            return x.leftBoundPosition.CompareTo(y.leftBoundPosition);
        }
    }
}
