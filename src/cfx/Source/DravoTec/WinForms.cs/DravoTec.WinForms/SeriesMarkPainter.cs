using DravoTec.WinForms.Internal;
using System.Drawing;

namespace DravoTec.WinForms
{
    internal sealed partial class SeriesMarkPainter : PaintMarkBase
    {

        private IUIObject FindHitObject(bool detailed, int x, int y)
        {
            IUIObject uIObject = this.HitTestChartElements(detailed, x, y, false);
            if (uIObject != null)
            {
                return uIObject;
            }
            if (!detailed)
            {
                return null;
            }

            int num2 = m_scaleInfo.m_seriesCount;
            if (m_scaleInfo.m_visibleSeriesCount > 1 && ((m_scaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != 0 || IsMulti(MultiFlag.Gallery)))
            {
                int num = m_scaleInfo.m_visibleSeriesCount - m_scaleInfo.m_nDepth + 1;
                int columns = this.CalcSeriesPerRow();
                int rows = (num + columns - 1) / columns;
                int cellWidth = (m_scaleInfo.m_rcChart.right - m_scaleInfo.m_rcChart.left) / columns;
                int cellHeight = (m_scaleInfo.m_rcChart.bottom - m_scaleInfo.m_rcChart.top) / rows;
                int column = (x - m_scaleInfo.m_rcChart.left) / cellWidth;
                int row = (y - m_scaleInfo.m_rcChart.top) / cellHeight;
                int cell = row * columns + column;

                if (!IsMulti(MultiFlag.Gallery) && num2 == m_scaleInfo.m_visibleSeriesCount)
                {
                    m_currentSeries = cell * m_activeAttributes.GetReqSeries();
                }
                else
                {
                    int num3 = 0;
                    int num4 = 0;

                    while (num4 < num2)
                    {
                        SeriesAttributes at = m_paintedChart.GetSeriesAttributes(num4);
                        if (at.Visible)
                        {
                            if (num3 >= cell)
                            {
                                break;
                            }
                            num3++;
                        }
                        num4 += at.RequiredSeries;
                    }
                    m_currentSeries = num4;
                }

                m_lastSeries = (m_firstSeries = m_currentSeries);
                if (m_currentSeries >= num2)
                {
                    return null;
                }
                this.ArrangeSeriesGrid(columns, cell, (int)m_activeAttributes.volume);
            }
            else
            {
                m_firstSeries = (m_currentSeries = m_scaleInfo.m_firstSeries);
                m_lastSeries = m_scaleInfo.m_lastSeries;
                this.ArrangeSeriesGrid(1, -1, 100);
            }

            this.ApplySeriesAttributes(m_currentSeries);
            this.ApplyPointLabelLayout(true);
            int galleryIndex = m_activeAttributes.galleryIndex;
            IGalleryType @as = m_activeAttributes.galleryType;
            bool flag = false;
            var obj3 = @as as IGalleryTypeHitTest;
            IUIObject hitTestResult = null;

            if (obj3 != null)
            {
                flag = obj3.HitTest(galleryIndex, this, x, y, out hitTestResult);
            }
            else
            {
                this.m_bAxis = false;
                this.Setup3DEngine();
                int paintResult;
                int paintDetail;
                @as.Paint(galleryIndex, this, out paintResult, out paintDetail);
                this.RestoreEngine3D();
                flag = paintResult == 0 && paintDetail == 0;
            }

            if (flag && hitTestResult == null)
            {
                hitTestResult = new PointTrackObject(m_paintedChart, m_currentSeries, m_currentPoint, (m_flags & PaintMarkFlags.InBetween) == 0, m_markersConnected);
            }
            return hitTestResult;
        }

        private IUIObject HitTestChartElements(bool detailed, int x, int y, bool includeAxes)
        {
            System.Drawing.Rectangle[] marginsArray = m_scaleInfo.GetMarginsArray();
            IUIObject uIObject;
            if (includeAxes && !IsStyle(ChartStyles.OnlyChart))
            {
                uIObject = m_paintedChart.AxesX.HitTestAxis(this, marginsArray, x, y, false);
                if (uIObject != null)
                {
                    return uIObject;
                }
                uIObject = m_paintedChart.Panes.HitTest(this, marginsArray, x, y, false);
                if (uIObject != null)
                {
                    return uIObject;
                }
            }
            if (!detailed && m_paintedChart.ShouldSerializeTitles())
            {
                uIObject = m_paintedChart.Titles.HitTestInMargins(this, marginsArray);
                return uIObject;
            }
            return null;
        }

        private IUIObject HitTestLayout(int x, int y, bool includeAxes)
        {
            System.Drawing.Rectangle[] marginsArray = m_scaleInfo.GetMarginsArray();
            if (includeAxes && !IsStyle(ChartStyles.OnlyChart))
            {
                IUIObject uIObject = m_paintedChart.AxesX.HitTestAxis(this, marginsArray, x, y, true);
                if (uIObject != null)
                {
                    return uIObject;
                }
                uIObject = m_paintedChart.Panes.HitTest(this, marginsArray, x, y, true);
                if (uIObject != null)
                {
                    return uIObject;
                }
            }
            return null;
        }

        private IUIObject HitTestMarkers(bool detailed, int x, int y)
        {
            IUIObject uIObject = this.HitTestLayout(x, y, true);
            if (uIObject != null)
            {
                return uIObject;
            }

            GlobalAttributes allSeries = m_paintedChart.AllSeries;
            IGalleryTypeHitTest galleryHitTest = allSeries.GalleryType as IGalleryTypeHitTest;
            if (galleryHitTest != null)
            {
                if (galleryHitTest.HitTest(allSeries.GalleryIndex, this, x, y, out uIObject))
                {
                    if (uIObject != null)
                    {
                        return uIObject;
                    }
                }
                else
                {
                    detailed = false;
                }
            }

            this.m_stacked = (int)m_globalAttributes.stacked != 0 || m_scaleInfo.m_multiStacked;
            int num3 = -1;
            int num4 = -1;
            bool flag4 = false;
            bool flag2 = false;

            if (detailed)
            {
                bool flag5 = false;
                if ((this.m_dwTypeProp & GalleryProp.NoDetect) != 0)
                {
                    this.m_nValues = 0;
                }
                while (this.m_nValues != 0)
                {
                    BeginLoop();

                    int num6;
                    if ((this.m_dwTypeProp & (GalleryProp.Marker | GalleryProp.Centered)) == (GalleryProp.Marker | GalleryProp.Centered) && (int)this.m_attributesThis.markerShape != 0)
                    {
                        num6 = this.m_attributesThis.markerSize;
                    }
                    else if (this.m_bConnected)
                    {
                        num6 = 2;
                    }
                    else
                    {
                        num6 = 0;
                    }

                    this.m_bHitMarker = flag2 = false;
                    if (num6 == 0 || this.m_scaleInfo.m_data.IsHidden(this.m_currentSeries, this.m_currentPoint))
                    {
                        flag2 = !this.m_bConnected;
                    }
                    else
                    {
                        this.GetPointPos();
                        System.Drawing.Point point = this.m_engine3D.Project(ref this.m_p3DMarker);
                        if (x > point.X + num6 || x < point.X - num6 || y > point.Y + num6 || y < point.Y - num6)
                        {
                            if (!this.m_bConnected)
                            {
                                this.m_bPaint = false;
                            }
                        }
                        else
                        {
                            this.m_bHitMarker = flag2 = true;
                        }
                    }

                    if (this.m_bPaint && !this.m_scaleInfo.m_bUseXData)
                    {
                        System.Drawing.Rectangle rect;
                        this.m_bPaint = this.DetectMarker(x, y, false, out rect, false);
                    }

                    int num;
                    int num2;
                    this.GetPointRange(out num, out num2);
                    if (this.m_bHitMarker || DetectCheck())
                    {
                        if (!this.m_stacked)
                        {
                            num3 = this.m_currentSeriesAttributes;
                            num4 = this.m_currentPoint;
                            break;
                        }
                        if (num3 != this.m_currentSeries || this.m_bHitMarker || !flag5)
                        {
                            num4 = this.m_currentPoint;
                            flag4 = flag2;
                        }
                        num3 = this.m_currentSeriesAttributes;
                        this.ResetDetect();
                        if (this.m_bHitMarker)
                        {
                            flag5 = true;
                        }
                    }
                    EndLoop(num, num2);
                }
            }

            if (num3 < 0 || num4 < 0)
            {
                return this.HitTestChartElements(detailed, x, y, true);
            }
            if (this.m_stacked)
            {
                flag2 = flag4;
            }
            this.m_attributesThis.galleryType.Reset();
            if (this.m_bConnected)
            {
                flag2 = flag2 || this.m_currentPoint == this.m_firstPoint;
                if (!flag2 && this.m_pointSign > 0)
                {
                    num4 = this.m_currentPoint - 1;
                }
            }

            PointTrackObject trackObject = new PointTrackObject(m_paintedChart, num3, num4, flag2, m_markersConnected);
            System.Drawing.Rectangle trackRect = System.Drawing.Rectangle.Empty;
            if (flag2)
            {
                System.Drawing.Point point2 = this.m_engine3D.Project(ref this.m_p3DMarker);
                int num9;
                int num10;
                if ((this.m_dwTypeProp & (GalleryProp.Marker | GalleryProp.Centered)) == (GalleryProp.Marker | GalleryProp.Centered))
                {
                    num10 = (num9 = this.m_attributesThis.markerSize);
                }
                else
                {
                    num9 = this.m_xyWidth / (this.m_scaleInfo.m_nSideBySide * 2);
                    num10 = 3;
                    if (this.m_scaleInfo.m_bHorizontal)
                    {
                        AdornmentPainter.Swap(ref num9, ref num10);
                    }
                }
                trackRect = new System.Drawing.Rectangle(point2.X - num9, point2.Y - num10, num9 * 2, num10 * 2);
            }
            trackObject.SetTrackArea(trackRect, this.m_dwTypeProp, this.m_attributesThis.markerSize);
            return trackObject;
        }
    }
}
