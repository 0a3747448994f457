using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using lorlatra.tools;

namespace lorlatra.uc
{
    /// <summary>
    /// 公告滚动：逐条显示公告标题，每隔几秒向上切换到下一条
    /// </summary>
    public partial class VerticalMarquee : UserControl
    {
        private List<MsgListBack> msgList = new List<MsgListBack>();
        private int index;
        private DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(4) };

        public VerticalMarquee()
        {
            InitializeComponent();
            timer.Tick += Timer_Tick;
        }

        /// <summary>
        /// Shows the first title at once; with more than one title the rest follow in turn.
        /// </summary>
        public void SetMsgList(List<MsgListBack> list)
        {
            timer.Stop();
            msgList = list ?? new List<MsgListBack>();
            index = 0;
            tbText.Text = msgList.Count > 0 ? msgList[0].title : "";
            if (msgList.Count > 1)
            {
                timer.Start();
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            index = (index + 1) % msgList.Count;
            tbText.Text = msgList[index].title;
            // The new title slides in from below, so the list appears to move upward.
            tt.BeginAnimation(TranslateTransform.YProperty,
                new DoubleAnimation(ActualHeight, 0, TimeSpan.FromMilliseconds(500)));
        }
    }
}
