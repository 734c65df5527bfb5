using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CalvaNex.Strings;
using CalvaNex.Strings.Models;
using CalvaNex.TransferServer;
using CalvaNex.Utility;

namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// 板书
    /// </summary>
    public class DrawBoardManager
    {
        /// <summary>
        ///     锁工具类
        /// </summary>
        private static readonly object lockHelper = new object();

        /// <summary>
        ///     单例
        /// </summary>
        private static volatile DrawBoardManager _instance = null;

        /// <summary>
        ///     屏幕画板相关的客户端，主要是监测是否断开
        /// </summary>
        public K12SocketSession SocketSession;

        /// <summary>
        /// 板书数据
        /// </summary>
        private List<CurveObject> CurveList;

        /// <summary>
        /// 画板事件
        /// </summary>
        private event DrawDoardDelegate _drawDoardEvent;
        
        /// <summary>
        /// 构造函数
        /// </summary>
        private DrawBoardManager()
        {
            CurveList = new List<CurveObject>();
        }

        /// <summary>
        /// 获取单例
        /// </summary>
        /// <returns></returns>
        public static DrawBoardManager GetInstance()
        {
            if (_instance == null)
            {
                lock (lockHelper)
                {
                    if (_instance == null)
                    {
                        _instance = new DrawBoardManager();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        ///     板书指令
        /// </summary>
        /// <param name="model">板书实体</param>
        public void Execute(DrawBoardModel model)
        {
            // A cmd outside 0-4 leaves the flag at 0 and still notifies with the whole list.
            var drawFlag = 0;
            //模式0-画笔，1-橡皮擦，2-撤销，3-全部撤销，4-清空
            if (model.cmd == 0 || model.cmd == 1)
            {
                // A draw or erase with no points is dropped without notifying the handler.
                if (model.points.Count() == 0)
                {
                    return;
                }

                drawFlag = 1;
                // A curve with a matching Id is reused: its pen width is kept and its points are
                // replaced.
                var curveObj = CurveList.FirstOrDefault(p=>p.Id==model.id);
                if (curveObj == null)
                {
                    curveObj = new CurveObject();
                    curveObj.Id = model.id;
                    curveObj.PenWidth = model.width;
                    CurveList.Add(curveObj);
                }
                curveObj.DrawFlag = model.cmd;
                curveObj.StylusPointList=new List<Point>();
                foreach (var item in model.points)
                {
                    Point point = GetAbsolutePoint(item.x, item.y);
                    curveObj.StylusPointList.Add(point);
                }
                if (_drawDoardEvent != null)
                {
                    // Draw and erase pass only this curve to the handler. Other commands pass the
                    // whole list.
                    _drawDoardEvent(drawFlag, new List<CurveObject>() { curveObj });
                }
                return;
            }
            else if (model.cmd == 2)
            {
                drawFlag = 2;
                // Undo removes the first curve with a matching Id. If none matches, the list is
                // unchanged but the handler is still called.
                var index = CurveList.FindIndex(p => p.Id == model.id);
                if ((index >= 0) && (index < CurveList.Count()))
                {
                    CurveList.RemoveAt(index);
                }
            }
            else if (model.cmd == 3)
            {
                drawFlag = 2;
                CurveList.Clear();
            }
            else if (model.cmd == 4)
            {
                // Undo-all reports flag 2 like a single undo, and clear reports 3. Both leave the
                // list empty.
                drawFlag = 3;
                CurveList.Clear();
            }

            if (_drawDoardEvent != null)
            {
                _drawDoardEvent(drawFlag, CurveList);
            }
        }


        /// <summary>
        /// 通过相对坐标，计算出当前可操作的图像相对当前屏幕的绝对坐标。
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public Point GetAbsolutePoint(double x, double y)
        {
            // Client coordinates are scaled by the LImage size, mapped onto the ZImage size and
            // centred in the form. For example, x=500 on LImageWidth 1000 gives 0.5; with
            // ZImageWidth 800 and FormWidth 1000, pleft is 100, so the result is 500 plus OffsetX.
            x = x / Memory.LImageWidth;
            y = y / Memory.LImageHeight;
            double pleft = Convert.ToDouble(Memory.FormWidth - Memory.ZImageWidth) / 2;
            double ptop = Convert.ToDouble(Memory.FormHeight - Memory.ZImageHeight) / 2;
            int zorroX = (int)Math.Round((Memory.ZImageWidth) * x + pleft, 0)+Memory.OffsetX;
            int zorroY = (int)Math.Round((Memory.ZImageHeight) * y + ptop, 0)+Memory.OffsetY;
            return new Point(zorroX, zorroY);
        }

        /// <summary>
        /// 发送图片给老师端
        /// </summary>
        /// <param name="data"></param>
        public void SendImage(byte[] data)
        {
            // With no session, the image is dropped without logging.
            if (SocketSession == null)
            {
                return;
            }
            var bytes = PackageHelper.BuildPackage("24", data);
            foreach (var item in bytes)
            {
                SocketSession.Send(item, 0, item.Length);
            }
        }

        /// <summary>
        /// 设置画板委托回调
        /// </summary>
        /// <param name="handler"></param>
        public void SetDrawDoardDelegate(DrawDoardDelegate handler)
        {
            // This replaces any earlier handler, so only one subscriber is ever notified.
            _drawDoardEvent = null;
            _drawDoardEvent += handler;
        }
    }
}
