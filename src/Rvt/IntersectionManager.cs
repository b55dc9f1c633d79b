/*
 * Collects the places where structural members meet and turns them into positions along the curves
 * where members meet. Callers pass member pairs to AddIXPair, which sorts each pair by curve or
 * surface type. Shared points go into mapIXPoint and shared curves into mapIXCurve, each with the
 * members involved. FindVirtualIntersections must run after all pairs are added: it projects the
 * recorded points onto the recorded curves and intersects those curves with each other, storing
 * normalized positions in mapIXCurveParam. GetMyIntersections reads the point and curve maps for
 * one member, while TryGetValue, Add, ContainsKey and GetEnumerator expose only the parameter map.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using DALVITIX;
using Rvt.Query;

namespace Rvt
{
  internal class IntersectionManager
  {
    /// <summary>
    /// Keys are matched by myXYZComparer, so a point within 1e-08 of an existing key shares that
    /// key's member list.
    /// </summary>
    protected Dictionary<XYZ, List<Member>> mapIXPoint;
    /// <summary>
    /// Curves along which two members meet, each with the members that share it; no comparer is
    /// given, so keys match by Curve's own equality.
    /// </summary>
    protected Dictionary<Curve, List<Member>> mapIXCurve;
    /// <summary>
    /// Normalized parameters, 0 at the start and 1 at the end, where each shared curve is crossed;
    /// filled by FindVirtualIntersections and the curve overload of AddPoint.
    /// </summary>
    protected Dictionary<Curve, List<double>> mapIXCurveParam;

    public IntersectionManager()
    {
      this.mapIXPoint = new Dictionary<XYZ, List<Member>>(new myXYZComparer());
      this.mapIXCurve = new Dictionary<Curve, List<Member>>();
      this.mapIXCurveParam = new Dictionary<Curve, List<double>>();
    }

    /// <summary>
    /// Argument order doesn't matter; for a mixed pair, whichever member is a curve is passed first
    /// to ProcessCurveSurface.
    /// </summary>
    public void AddIXPair(Member mb1, Member mb2)
    {
      if (mb1.IsCurve && mb2.IsCurve)
      {
        this.ProcessCurves(mb1, mb2);
      }
      else
      {
        if (mb1.IsSurface && mb2.IsSurface)
        {
          this.ProcessSurfaces(mb1, mb2);
          return;
        }
        Member mbc;
        Member2D mbs;
        if (mb1.IsCurve)
        {
          mbc = mb1;
          mbs = mb2 as Member2D;
        }
        else
        {
          mbs = mb1 as Member2D;
          mbc = mb2;
        }
        this.ProcessCurveSurface(mbc, mbs);
      }
    }

    /// <summary>
    /// Both passes read maps that AddIXPair fills, so every pair must be added before this runs.
    /// </summary>
    public void FindVirtualIntersections()
    {
      
      foreach (KeyValuePair<Curve, List<Member>> curvePair in mapIXCurve)
      {
        foreach (KeyValuePair<XYZ, List<Member>> point in mapIXPoint)
        {
          // A projection distance under 1e-08 means the recorded point lies on this curve.
          IntersectionResult result = curvePair.Key.Project(point.Key);
          if (result != null && result.Distance < 1e-08)
          {
            double nparam = curvePair.Key.ComputeNormalizedParameter(result.Parameter);
            if (mapIXCurveParam.ContainsKey(curvePair.Key))
            {
              List<double> lstParams;
              mapIXCurveParam.TryGetValue(curvePair.Key, out lstParams);
              // Exact double comparison, so values that differ only in their last digits are kept
              // as separate entries.
              if (!lstParams.Exists(e => e == nparam))
                lstParams.Add(nparam);
            }
            else
            {
              List<double> lstNewParams = new List<double>();
              lstNewParams.Add(nparam);
              mapIXCurveParam.Add(curvePair.Key, lstNewParams);
            }
          }
        }
      }

      // Visits each unordered pair once: with three curves the pairs are (0,1), (0,2) and (1,2).
      for (int i = 0; i < mapIXCurve.Count - 1; i++)
      {
        KeyValuePair<Curve, List<Member>> curvePair1 = mapIXCurve.ElementAt(i);
        for (int j = i + 1; j < mapIXCurve.Count; j++)
        {
          KeyValuePair<Curve, List<Member>> curvePair2 = mapIXCurve.ElementAt(j);
          Curve c1 = curvePair1.Key;
          Curve c2 = curvePair2.Key;
          IntersectionResultArray listResult;
          switch (c1.Intersect(c2, out listResult))
          {
            case SetComparisonResult.Disjoint:
              // Catches T-shaped contacts that Intersect reports as disjoint: an endpoint of one
              // curve lying strictly inside the other, within 1e-08, becomes a parameter on the
              // curve it touches.
              if (!Geom.EqualEndPoint(c1, c2))
              {
                XYZ p1 = c1.GetEndPoint(0);
                XYZ p2 = c1.GetEndPoint(1);
                XYZ point;
                if (Geom.ExistInMiddleOfCurve(p1, c2, out point))
                  this.AddPoint(c2, point);
                if (Geom.ExistInMiddleOfCurve(p2, c2, out point))
                  this.AddPoint(c2, point);
                XYZ p3 = c2.GetEndPoint(0);
                XYZ p4 = c2.GetEndPoint(1);
                if (Geom.ExistInMiddleOfCurve(p3, c1, out point))
                  this.AddPoint(c1, point);
                if (Geom.ExistInMiddleOfCurve(p4, c1, out point))
                  this.AddPoint(c1, point);
                break;
              }
              break;
            case SetComparisonResult.Subset:
            case SetComparisonResult.Superset:
            case SetComparisonResult.Overlap:
              // For touching or overlapping curves, every reported point is recorded as a
              // parameter on both curves.
              IntersectionResultArrayIterator resultIter = listResult.ForwardIterator();
              for (int k = 0; k < listResult.Size; k++)
              {
                resultIter.MoveNext();
                IntersectionResult iResult = resultIter.Current as IntersectionResult;
                this.AddPoint(c1, iResult.XYZPoint);
                this.AddPoint(c2, iResult.XYZPoint);
              }
              break;
          }
        }
      }
    }

    /// <summary>
    /// Appends to the caller's lists without clearing them, and matches members by AMID rather than
    /// by object reference.
    /// </summary>
    public void GetMyIntersections(Member mb, List<XYZ> points, List<Curve> edges)
    {
      //Revit 전체 IX 포인트 중, 해당 Member를 포함하는 IX 포인트만 추출
      foreach (KeyValuePair<XYZ, List<Member>> point in this.mapIXPoint)
      {
        foreach (Member m in point.Value)
        {
          if (m.AMID == mb.AMID)
            points.Add(point.Key);
        }
      }

      //Revit 전체 IX 커브 중, 해당 Member를 포함하는 IX 커브만 추출
      foreach (KeyValuePair<Curve, List<Member>> edge in this.mapIXCurve)
      {
        foreach (Member m in edge.Value)
        {
          if (m.AMID == mb.AMID)
            edges.Add(edge.Key);
        }
      }
    }

    public bool TryGetValue(Curve key, out List<double> value)
    {
      if (this.mapIXCurveParam.TryGetValue(key, out value))
        return true;
      return false;
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException if the curve is already a key.
    /// </summary>
    public void Add(Curve key, List<double> value)
    {
      this.mapIXCurveParam.Add(key, value);
    }

    public bool ContainsKey(Curve key)
    {
      if (this.mapIXCurveParam.ContainsKey(key))
        return true;
      return false;
    }

    /// <summary>
    /// Changing the parameter map while this enumerator is in use invalidates it.
    /// </summary>
    public Dictionary<Curve, List<double>>.Enumerator GetEnumerator()
    {
      return this.mapIXCurveParam.GetEnumerator();
    }
    /// <summary>
    /// Compares every curve of one member with every curve of the other and records each meeting
    /// point against both members.
    /// </summary>
    protected void ProcessCurves(Member mb1, Member mb2)
    {
      foreach (Curve crv1 in mb1.amCurves)
      {
        foreach (Curve crv2 in mb2.amCurves)
        {
          IntersectionResultArray listResult;
          switch (crv1.Intersect(crv2, out listResult))
          {
            case SetComparisonResult.Disjoint:
              // A point counts only when it lies strictly inside the other curve, not at one of
              // its ends.
              if (!Geom.EqualEndPoint(crv1, crv2))
              {
                XYZ p1 = crv1.GetEndPoint(0);
                XYZ p2 = crv1.GetEndPoint(1);
                XYZ point;
                if (Geom.ExistInMiddleOfCurve(p1, crv2, out point))
                  this.AddPoint(point, mb1, mb2);
                if (Geom.ExistInMiddleOfCurve(p2, crv2, out point))
                  this.AddPoint(point, mb1, mb2);
                XYZ p3 = crv2.GetEndPoint(0);
                XYZ p4 = crv2.GetEndPoint(1);
                if (Geom.ExistInMiddleOfCurve(p3, crv1, out point))
                  this.AddPoint(point, mb1, mb2);
                if (Geom.ExistInMiddleOfCurve(p4, crv1, out point))
                  this.AddPoint(point, mb1, mb2);
                break;
              }
              break;
            case SetComparisonResult.Subset:
            case SetComparisonResult.Superset:
            case SetComparisonResult.Overlap:
              IntersectionResultArrayIterator resultIter = listResult.ForwardIterator();
              for (int i = 0; i < listResult.Size; i++)
              {
                resultIter.MoveNext();
                IntersectionResult iResult = resultIter.Current as IntersectionResult;
                // Overlapping or coincident curves contribute every point that Intersect reports.
                this.AddPoint(iResult.XYZPoint, mb1, mb2);
              }
              break;
          }
        }
      }
    }

    /// <summary>
    /// Records the curve where two faces cross unless sampling shows that it lies off at least one
    /// of the faces.
    /// </summary>
    protected void ProcessSurfaces(Member mb1, Member mb2)
    {
      // 면끼리 겹치는 경우
      if (mb1.amFace.Intersect(mb2.amFace) != FaceIntersectionFaceResult.Intersecting)
        return;

      Curve commonCurve;
      // This overload returns the crossing as a curve; the call above only decides whether one
      // exists.
      mb1.amFace.Intersect(mb2.amFace, out commonCurve);

      // Curve 위 20%의 모든 지점이 두 면 중 한 면에만 속하면 아웃
      int outsideCount = 0;
      // Samples the normalized parameters 0, 0.2, 0.4, 0.6 and 0.8; the end at 1.0 is not sampled.
      int nInspecPoints = 5;
      double step = 1.0 / nInspecPoints;
      double param = 0.0;
      for (int i = 0; i < nInspecPoints; i++)
      {
        XYZ point = commonCurve.Evaluate(param, true);
        IntersectionResult iResult = mb1.amFace.Project(point);
        IntersectionResult iResult2 = mb2.amFace.Project(point);
        // A sample counts as outside if it fails to project onto either face or lands 1e-08 or
        // more away from it.
        if (iResult == null || iResult.Distance >= 1e-08 || 
          iResult2 == null || iResult2.Distance >= 1e-08)
        {
          outsideCount++;
        }
        param += step;
      }
      // The curve is dropped only when all five samples are outside; a single inside sample keeps
      // it.
      if (outsideCount == nInspecPoints)
        return;

      this.AddCurve(commonCurve, mb1, mb2);
      return;
    }

    /// <summary>
    /// Intersects each curve of mbc with the face of mbs; a null curve list or a null face means
    /// there is nothing to record.
    /// </summary>
    protected void ProcessCurveSurface(Member mbc, Member mbs)
    {
      if (mbc.amCurves == null)
        return;
      if (mbs.amFace == null)
        return;

      foreach (Curve crv1 in mbc.amCurves)
      {
        IntersectionResultArray listResult;
        SetComparisonResult res;

        // If Intersect throws for a curve, that curve is skipped and the remaining curves are
        // still processed.
        try
        {
          res = mbs.amFace.Intersect(crv1, out listResult);
        }
        catch(Exception)
        {
          continue;
        }

        switch (res)
        {
          case SetComparisonResult.Overlap:
            IntersectionResultArrayIterator resultIter1 = listResult.ForwardIterator();
            for (int i = 0; i < listResult.Size; i++)
            {
              resultIter1.MoveNext();
              IntersectionResult iResult = resultIter1.Current as IntersectionResult;
              // Keeps only the hits whose UV position lies within the face bounds.
              if (mbs.amFace.IsInside(iResult.UVPoint))
                this.AddPoint(iResult.XYZPoint, mbc, mbs);
            }
            break;

          // Subset means the curve lies in the face.
          case SetComparisonResult.Subset:
            #region

            // Logs the two ids as "<curve member>; <surface member>".
            string prt = String.Format("{0}; {1}", mbc.AMID.ToString(), mbs.AMID.ToString());

            Trace.WriteLine(prt);

            // Also intersects the curves of both members, so points where this curve meets the
            // other member's curves are recorded.
            this.ProcessCurves(mbc, mbs);

            XYZ p1 = crv1.GetEndPoint(0);
            IntersectionResult r1 = mbs.amFace.Project(p1);
            // Only the first endpoint is tested; if it lies on the face, the whole curve is
            // recorded as a shared curve.
            if (r1 != null && r1.Distance < 1e-08)
            {
              this.AddCurve(crv1, mbc, mbs);
            }
            #endregion

            break;
        }
      }
    }

    /// <summary>
    /// Adds both members to the point's list, skipping any whose AMID is already present, so
    /// repeated pairs don't grow the list; a new point starts with exactly these two members.
    /// </summary>
    private void AddPoint(XYZ key, Member mb1, Member mb2)
    {
      if (this.mapIXPoint.ContainsKey(key))
      {
        List<Member> lstMember;
        this.mapIXPoint.TryGetValue(key, out lstMember);
        if (!lstMember.Exists(e => e.AMID == mb1.AMID))
          lstMember.Add(mb1);

        if (!lstMember.Exists(e => e.AMID == mb2.AMID))
          lstMember.Add(mb2);
      }
      else
      {
        List<Member> lstMember = new List<Member>();
        lstMember.Add(mb1);
        lstMember.Add(mb2);
        this.mapIXPoint.Add(key, lstMember);
      }
    }

    /// <summary>
    /// Converts pos into a normalized parameter, so the midpoint of a line gives 0.5; a point more
    /// than 1e-08 from the curve is ignored.
    /// </summary>
    private void AddPoint(Curve key, XYZ pos)
    {
      // Doesn't update the curve map.
      IntersectionResult iResult = key.Project(pos);
      if (iResult != null && iResult.Distance < 1e-08)
      {
        double nparam = key.ComputeNormalizedParameter(iResult.Parameter);
        if (this.mapIXCurveParam.ContainsKey(key))
        {
          List<double> lstParams;
          this.mapIXCurveParam.TryGetValue(key, out lstParams);
          if (!lstParams.Exists(e => e == nparam))
            lstParams.Add(nparam);
        }
        else
        {
          List<double> lstNewParams = new List<double>();
          lstNewParams.Add(nparam);
          this.mapIXCurveParam.Add(key, lstNewParams);
        }
      }
    }

    /// <summary>
    /// Merges members the same way as the point overload of AddPoint, but keyed by curve into
    /// mapIXCurve.
    /// </summary>
    private void AddCurve(Curve key, Member mb1, Member mb2)
    {
      if (this.mapIXCurve.ContainsKey(key))
      {
        List<Member> lstMember;
        this.mapIXCurve.TryGetValue(key, out lstMember);
        if (!lstMember.Exists(e => e.AMID == mb1.AMID))
          lstMember.Add(mb1);
        if (!lstMember.Exists(e => e.AMID == mb2.AMID))
          lstMember.Add(mb2);
      }
      else
      {
        List<Member> lstMember = new List<Member>();
        lstMember.Add(mb1);
        lstMember.Add(mb2);
        this.mapIXCurve.Add(key, lstMember);
      }
    }
  }
}
