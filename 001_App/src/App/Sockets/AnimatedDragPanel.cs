/*
 * A 150 by 25 tab standing for one LayoutScreenForm that shows the form's title, closes the form
 * from its button and asks the main form, drakeRaccoon, to select it on clicks. Mouse input from
 * both the panel and its title label flows into the same down, move and up handlers. These turn a
 * press into a select, or, past a horizontal threshold, into BeginTabDrag, MoveTabDrag and
 * EndTabDrag calls. Setting TargetLocation starts a 10 ms timer that walks Location toward the
 * target in steps of at most 65 pixels per axis.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.Strings;
using Screens;

namespace App.Sockets
{
    /// <summary>
    /// 창 하나를 나타내는 탭. 드래그로 옮길 수 있고 목표 위치까지 단계적으로 이동한다.
    /// </summary>
    public partial class AnimatedDragPanel : UserControl
    {
        #region 멤버 선언
        /// <summary>
        /// 이 탭이 나타내는 창
        /// </summary>
        private LayoutScreenForm plugin;

        /// <summary>
        /// 이 탭이 속한 메인 폼
        /// </summary>
        private MainForm drakeRaccoon;

        /// <summary>
        /// 드래그할 때 잡은 위치
        /// </summary>
        private Point position;
        /// <summary>
        /// SystemBox가 드래그로 이동 중인지 여부
        /// </summary>
        private bool dragging;

        /// <summary>
        /// Animation timer, started by the TargetLocation setter and stopped by moveEvent once the
        /// panel reaches the target.
        /// </summary>
        private System.Windows.Forms.Timer move;
        /// <summary>
        /// Target position for the animation, distinct from the control's own Location.
        /// </summary>
        private Point location;

        /// <summary>
        /// 마우스 왼쪽 버튼이 눌려져 있는지 여부
        /// </summary>
        private bool leftButtonDown;
        /// <summary>
        /// SystemBox를 드래그로 이동할 때 마우스 왼쪽 버튼을 눌렀을 때 마우스의 위치.
        /// </summary>
        private Point mouse;
        /// <summary>
        /// The press must move strictly more than this many pixels along X before it becomes a
        /// drag; vertical movement alone never starts one.
        /// </summary>
        private const int DragThreshold = 10;

        private IContainer myComponents;
        private Label lblTitle;
        private Button btnClose;
        #endregion

        #region 생성자
        /// <summary>
        /// 메인 폼에 속하는 SystemBox를 만든다.
        /// </summary>
        /// @param frm - SystemBox가 속하는 메인 폼
        /// @param plugin  - 이 SystemBox가 나타내는 창.
        public AnimatedDragPanel(MainForm frm, LayoutScreenForm plugin)
        {
            this.dragging = false; // SystemBox가 이동 중인지 여부를 알려준다.
            this.leftButtonDown = false; // 마우스 왼쪽 버튼이 눌려져 있는지를 알려준다.
            this.myComponents = null; // 사용한 자원들을 정리하기 위해

            this.plugin = plugin;
            this.drakeRaccoon = frm;
            // 디자이너로 만든 컨트롤들을 초기화하기 위한 함수
            InitializeComponent();

            // 버퍼링, 뒷배경 처리 방식을 설정
            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);

            // Must come after InitializeComponent, which creates lblTitle and gives it a
            // placeholder text that this line overwrites.
            this.lblTitle.Text = plugin.Text;
            // The title label covers most of the tab, so its mouse events are forwarded to the
            // panel's handlers; without this, pressing on the title could never start a drag.
            this.lblTitle.MouseDown += new MouseEventHandler(lbDown);
            this.lblTitle.MouseUp += new MouseEventHandler(lbUp);
            this.lblTitle.MouseMove += new MouseEventHandler(lbMove);

            // SystemBox를 이동 시킬 시간 간격을 정하는 타이머 생성 및 설정
            this.move = new System.Windows.Forms.Timer();
            this.move.Interval = 10;
            this.move.Tick += new EventHandler(moveEvent);
        }
        #endregion

        /// <summary>
        /// SystemBox가 이동할 목표 위치
        /// </summary>
        public Point TargetLocation
        {
            get
            {
                return this.location;
            }
            set
            {
                this.location = value;
                // Starts the timer only when it is idle; a new target set mid-animation just
                // redirects the running animation.
                if (!this.move.Enabled) this.move.Start();
            }
        }

        /// <summary>
        /// 타이머마다 SystemBox를 목표 위치 쪽으로 이동시킨다.
        /// </summary>
        private void moveEvent(object sender, EventArgs e)
        {
            // movement라는 SystemBox의 이동 거리는 (목적지 - (SystemBox의 x좌표))
            int movementX = this.location.X - this.Location.X;
            int movementY = this.location.Y - this.Location.Y;
            // SystemBox가 한 번에 이동하는 최대 픽셀
            int maximumMovement = 65;

            // Snaps straight to the target once both axes are within one step, which also covers a
            // target equal to the current position.
            if (Math.Abs(movementX) <= maximumMovement && Math.Abs(movementY) <= maximumMovement)
            {
                this.Location = this.location;
                this.move.Stop();
            }
            else
            {
                // Each axis moves toward the target by at most 65 pixels: going from X 0 to 200,
                // the ticks give 65, 130, 195 and then the snap to 200; with dx 100 and dy 30, one
                // tick moves X by 65 and Y by the full 30.
                this.Location = new Point(this.Location.X + Math.Sign(movementX) * Math.Min(maximumMovement, Math.Abs(movementX)), this.Location.Y + Math.Sign(movementY) * Math.Min(maximumMovement, Math.Abs(movementY)));
            }
        }

        /// <summary>
        /// 닫기 버튼을 클릭했을 때 창을 닫는다.
        /// </summary>
        private void closeEvent(object sender, EventArgs e)
        {
            // Only asks the form to close; this tab is not removed or disposed here.
            this.plugin.Close();
        }

        /// <summary>
        /// SystemBox를 마우스로 클릭했을 때 호출, 창을 선택한다.
        /// </summary>
        private void mouseClickEvent(object sender, MouseEventArgs e)
        {
            this.drakeRaccoon.SelectTab(this.plugin);
        }

        /// <summary>
        /// 타이틀을 클릭했을 때 호출, 창을 선택한다.
        /// </summary>
        private void EvtClick(object sender, EventArgs e)
        {
            this.drakeRaccoon.SelectTab(this.plugin);
        }

        /// <summary>
        /// SystemBox가 나타내는 창을 반환한다.
        /// </summary>
        public LayoutScreenForm GetWindow()
        {
            return this.plugin;
        }

        /// <summary>
        /// SystemBox와 그 컨트롤들의 배경 색을 정한다.
        /// </summary>
        public void ApplyBackColor(Color color)
        {
            // Layout is suspended while the three colors change and resumed without forcing a
            // layout pass, since a color change needs none.
            this.SuspendLayout();
            this.BackColor = color;
            this.lblTitle.BackColor = color;
            this.btnClose.BackColor = color;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 마우스 왼쪽 버튼을 눌렀을 때 호출, 버튼이 눌려져 있음을 기록하고 아직 이동 중이 아님을 표시한다.
        /// </summary>
        private void mouseDownEvent(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // 마우스 왼쪽 버튼이 눌려져 있는 상태
                this.leftButtonDown = true;
                // Each new press resets dragging, so a fresh threshold check decides whether this
                // press becomes a drag.
                this.dragging = false;
                // 이동 전 마우스 위치를 mouse 변수에 담아둔다.
                this.mouse = e.Location;
            }
        }

        /// <summary>
        /// 마우스로 SystemBox 드래그로 이동 시, 호출됨
        /// </summary>
        private void mouseMoveEvent(object sender, MouseEventArgs e)
        {
            if (this.leftButtonDown) // 마우스 왼쪽 버튼이 눌려져 있는 상태면
            {
                // SystemBox가 이동 중이지 않고, 마우스가 누른 위치에서 x좌표로 10픽셀보다 많이 움직였다면
                if (!this.dragging && Math.Abs(e.X - this.mouse.X) > DragThreshold)
                {
                    // SystemBox가 이동 중임을 명시한다.
                    this.dragging = true;
                    // 메인 폼에 드래그 시작을 알린다.
                    this.drakeRaccoon.BeginTabDrag(this.plugin, e);
                }
                // This also runs on the move that started the drag, so the main form gets
                // BeginTabDrag immediately followed by MoveTabDrag.
                if (this.dragging)
                {
                    // 마우스 위치를 메인 폼에 전달한다.
                    this.drakeRaccoon.MoveTabDrag(this.plugin, e);
                }
            }
        }

        /// <summary>
        /// 마우스 버튼을 뗐을 때, 호출됨
        /// </summary>
        private void mouseUpEvent(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left) // 왼쪽 버튼으로 클릭 시
            {
                // A release without a drag counts as a click and selects the window; a release
                // after a drag only drops it.
                if (this.dragging) // SystemBox가 이동 중이라면
                {
                    // 드래그를 끝낸 위치를 메인 폼에 알린다.
                    this.drakeRaccoon.EndTabDrag(this.plugin, e);
                }
                else
                {
                    // 창을 선택한다.
                    this.drakeRaccoon.SelectTab(this.plugin);
                }
                this.leftButtonDown = false;
                this.dragging = false;
            }
            else if (e.Button == MouseButtons.Right) // 오른쪽 버튼으로 클릭 시
            {
                // 창을 선택한다.
                this.drakeRaccoon.SelectTab(this.plugin);
            }
        }

        #region 이벤트 함수 쉽게 접근하기 위해 라벨에 해당 이벤트 핸들러 대신 달기
        /// <summary>
        /// 타이틀에서 마우스 버튼을 눌렀을 때 SystemBox의 처리를 수행한다.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private void lbDown(object s, MouseEventArgs e)
        {
            this.mouseDownEvent(this, e);
        }

        /// <summary>
        /// 타이틀에서 마우스를 움직였을 때 SystemBox의 처리를 수행한다.
        /// </summary>
        private void lbMove(object s, MouseEventArgs e)
        {
            this.mouseMoveEvent(this, e);
        }

        /// <summary>
        /// 타이틀에서 마우스 버튼을 뗐을 때 SystemBox의 처리를 수행한다.
        /// </summary>
        private void lbUp(object s, MouseEventArgs e)
        {
            this.mouseUpEvent(this, e);
        }
        #endregion

        /// <summary>
        /// SystemBox가 드래그로 이동 중인지
        /// </summary>
        public bool IsDragging()
        {
            return this.dragging;
        }

        /// <summary>
        /// Lets the main form force or cancel the drag state; clearing it mid-press makes the next
        /// move recheck the threshold and possibly call BeginTabDrag again.
        /// </summary>
        public void SetDragging(bool start)
        {
            this.dragging = start;
        }

        /// <summary>
        /// SystemBox를 마우스로 잡은 위치
        /// </summary>
        public Point GetGrabPoint()
        {
            return this.position;
        }

        /// <summary>
        /// Stores a point for the main form to read back with GetGrabPoint; nothing else in this
        /// class writes it.
        /// </summary>
        public void SetGrabPoint(Point position)
        {
            this.position = position;
        }

        /// <summary>
        /// 사용중인 리소스를 정리한다.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (myComponents != null))
            {
                myComponents.Dispose();
            }
            if (disposing && (this.move != null))
            {
                this.move.Stop();
                this.move.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a 125 by 15 title at (0, 5) that shows an ellipsis for long titles and a 17 by 17
        /// flat close button at (129, 4), then wires the panel's own mouse events to the shared
        /// handlers.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnimatedDragPanel));
            this.lblTitle = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoEllipsis = true;
            this.lblTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblTitle.Font = new System.Drawing.Font(StringTable.GetString11(), 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(0, 5);
            this.lblTitle.Name = StringTable.GetString14();
            this.lblTitle.Padding = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTitle.Size = new System.Drawing.Size(125, 15);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = StringTable.StringAt811();
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTitle.Click += new System.EventHandler(this.EvtClick);
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.Color.Transparent;
            this.btnClose.BackgroundImage = ((System.Drawing.Image)(resources.GetObject(StringTable.StringAt812())));
            this.btnClose.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnClose.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose.Location = new System.Drawing.Point(129, 4);
            this.btnClose.Name = StringTable.StringAt813();
            this.btnClose.Size = new System.Drawing.Size(17, 17);
            this.btnClose.TabIndex = 1;
            this.btnClose.TabStop = false;
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new System.EventHandler(this.closeEvent);
            // 
            // AnimatedDragPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(204, 205, 209);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lblTitle);
            this.Name = StringTable.StringAt814();
            this.Size = new System.Drawing.Size(150, 25);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.mouseClickEvent);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.mouseDownEvent);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.mouseMoveEvent);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.mouseUpEvent);
            this.ResumeLayout(false);
        }
    }
}
