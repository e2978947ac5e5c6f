/*
 * Turns the native gamepad library's window messages into .NET events for one WPF window. Once the
 * window is loaded, the constructor initializes the gamepad for the window handle and hooks the
 * message loop. WndProc then updates State, turns button messages into ButtonPressed or
 * ButtonReleased, and turns stick positions into throttled direction presses. A held button starts
 * a count timer. After 800 ms, a repeat timer re-raises the last pressed button every 200 ms until
 * any release. Closing the window or calling Close stops the native library and the timers.
 */
using System;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Windows;
using Ixtelin.Evnelia.ImportLibrary.Native;
using static Ixtelin.Evnelia.ImportLibrary.Native.GamepadLibrary;

namespace Ixtelin.Evnelia.Services.WindowsSystem
{
    /// <summary>
    /// The Source property is Origin unless a stick produced the event.
    /// </summary>
    public class GamepadEventArgs<T> : EventArgs
    {
        public T Parameter
        {
            get;
            private set;
        }

        public GamepadButtonSource Source
        {
            get;set;
        }

        public GamepadEventArgs(T parameter, GamepadButtonSource source)
        {
            Parameter = parameter;
            Source = source;
        }
    }

    public class GamepadDevice
    {
        /// <summary>
        /// The most recent press, which the repeat timer keeps re-raising.
        /// </summary>
        private GamepadButton _previousGameButton;

        /// <summary>
        /// REPEAT_DELAY is the hold time before auto-repeat starts. REPEAT_INTERVAL throttles stick
        /// directions; the repeat timer's own 200 ms interval is set separately in Init.
        /// </summary>
        private const int REPEAT_DELAY = 800;
        private const int REPEAT_INTERVAL = 200;
        private DateTime _startCountTick;
        /// <summary>
        /// The time of the last stick-generated press. It is also reset on each state message,
        /// which holds off stick presses for 200 ms afterwards.
        /// </summary>
        private DateTime _lastStickCheckTick;
        private DispatcherTimer _countTimer;
        private DispatcherTimer _repeatFireTimer;
        #region .Properties..
        private IntPtr _windowHandle;

        private Window _attachedWindow;
        public Window AttachedWindow
        {
            get { return _attachedWindow; }
            set { _attachedWindow = value; }
        }

        private GamepadState _state;

        public GamepadState State
        {
            get { return _state; }
            // Every assignment raises StateChanged, even when the value does not change.
            private set
            {
                _state = value;
                OnEventRaised(StateChanged, _state);
            }
        }
        #endregion

        #region .Events..
        public event EventHandler<GamepadEventArgs<GamepadState>> StateChanged;
        public event EventHandler<GamepadEventArgs<GamepadButton>> ButtonPressed;
        public event EventHandler<GamepadEventArgs<GamepadButton>> ButtonReleased;
        public event EventHandler<GamepadEventArgs<Point>> LeftStickMoved;
        public event EventHandler<GamepadEventArgs<Point>> RightRockerMoved;
        #endregion

        private GamepadButton _previousLeftStickButton = GamepadButton.None;
        private GamepadButton _previousRightStickButton = GamepadButton.None;

        /// <summary>
        /// Init needs the window's HwndSource, which exists only once the window is loaded, so an
        /// unloaded window defers Init to its Loaded event.
        /// </summary>
        public GamepadDevice(Window window)
        {
            _attachedWindow = window;
            if (_attachedWindow.IsLoaded)
            {
                Init();
            }
            else
            {
                _attachedWindow.Loaded += this.OnWindow_Loaded;
            }

            _attachedWindow.Closed += OnWindow_Closed;
        }

        public void Close()
        {
            _attachedWindow.Loaded -= this.OnWindow_Loaded;
            _attachedWindow.Closed -= this.OnWindow_Closed;

            var windowSourceHelper = PresentationSource.FromVisual(_attachedWindow) as HwndSource;
            // RemoveHook is given a new delegate, but delegates over the same target and method
            // compare equal, so it removes the hook added in Init.
            windowSourceHelper?.RemoveHook(new HwndSourceHook(WndProc));

            this.Stop();
        }

        private void OnWindow_Closed(object sender, EventArgs e)
        {
            this.Stop();
        }

        private void OnWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.Init();
        }

        private void Init()
        {
            var windowSourceHelper = PresentationSource.FromVisual(_attachedWindow) as HwndSource;

            _windowHandle = windowSourceHelper.Handle;
            // The native InitGamepad result decides the initial state. This raises StateChanged
            // before the hook and the timers exist.
            this.State = InitGamepad(_windowHandle) ? GamepadState.Connected : GamepadState.Disconnected;            
            windowSourceHelper.AddHook(new HwndSourceHook(WndProc));

            _countTimer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromMilliseconds(200)
            };
            _countTimer.Tick += On_countTimer_Tick;

            _repeatFireTimer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromMilliseconds(200)
            };
            _repeatFireTimer.Tick += On_repeatTimer_Tick;
        }

        /// <summary>
        /// The timer ticks every 200 ms and checks the elapsed hold time. For a press at 0 ms, the
        /// tick at about 800 ms starts the repeat timer, so the first repeat arrives at about 1000
        /// ms.
        /// </summary>
        private void On_countTimer_Tick(object sender, EventArgs e)
        {
            if ((DateTime.Now - _startCountTick) >= TimeSpan.FromMilliseconds(REPEAT_DELAY))
            {
                this._repeatFireTimer.Start();
                this._countTimer.Stop();
            }
        }

        private void On_repeatTimer_Tick(object sender, EventArgs e)
        {
            // Passes suppressRunningFire so the repeat does not restart counting or overwrite the
            // repeated button.
            this.OnGamepadButtonStateChanged(this._previousGameButton, true, true);
        }

        private void Stop()
        {
            GamepadLibrary.StopGamepad();

            Action<DispatcherTimer, EventHandler> releaseDispatcherTimerHandler = (timer, tickHandler) =>
            {
                if (timer == null)
                {
                    return;
                }

                if (timer.IsEnabled)
                {
                    timer.Stop();
                }

                timer.Tick -= tickHandler;
                timer = null;
            };

            releaseDispatcherTimerHandler(this._repeatFireTimer, this.On_repeatTimer_Tick);
            releaseDispatcherTimerHandler(this._countTimer, this.On_countTimer_Tick);
        }

        private void OnEventRaised<T>(EventHandler<GamepadEventArgs<T>> handler, T argParameter, GamepadButtonSource source = GamepadButtonSource.Origin)
        {
            if (handler != null)
                handler(this, new GamepadEventArgs<T>(argParameter, source));
        }

        /// <summary>
        /// Never sets handled and always returns zero, so the window and other hooks still see
        /// every message.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            IntPtr intPtrResult = IntPtr.Zero;         

            switch (msg)
            {
                case 0x0219:
                    QueryGamepad();
                    break;
                // The new GamepadState arrives in wParam.
                case 1443:
                    this.State = (GamepadState)wParam.ToInt32();
                    this._lastStickCheckTick = DateTime.Now;
                    break;
                // wParam holds the GamepadButton value, and any nonzero lParam means pressed.
                case 1444:
                    GamepadButton gamepadButton = (GamepadButton)wParam.ToInt32();
                    bool isPressed = lParam != IntPtr.Zero;

                    OnGamepadButtonStateChanged(gamepadButton, isPressed);
                    break;
                // X arrives in wParam and Y in lParam. The raw position event is raised first,
                // then the position is converted to a direction.
                case 1445:

                    Point leftStickPosition = new Point((long)wParam, (long)lParam);
                    this.OnEventRaised(this.LeftStickMoved, leftStickPosition);

                    OnStickChanged(leftStickPosition, GamepadButtonSource.LeftStick);
                    break;
                case 1446:
                    Point rightStickPosition = new Point((long)wParam, (long)lParam);
                    this.OnEventRaised(this.RightRockerMoved, rightStickPosition);

                    OnStickChanged(rightStickPosition, GamepadButtonSource.RightStick);

                    break;

                default: break;
            }

            return intPtrResult;
        }

        /// <summary>
        /// Positions with both axes under 500 in magnitude are the dead zone. Otherwise the larger
        /// axis wins, with positive Y meaning Down. For example, (800,-300) gives Right, (200,-900)
        /// gives Up, (300,400) gives None, and a tie such as (600,600) falls to the Y axis, giving
        /// Down.
        /// </summary>
        private GamepadButton ConvertStickToDirectionButton(Point position)
        {
            double xValue = Math.Abs(position.X);
            double yValue = Math.Abs(position.Y);

            if (xValue < 500 && Math.Abs(yValue) < 500)
            {
                return GamepadButton.None;
            }
            else
            {
                if (xValue > yValue)
                {
                    if (position.X > 0)
                    {
                        return GamepadButton.Right;
                    }
                    else
                    {
                        return GamepadButton.Left;
                    }

                }
                else
                {
                    if (position.Y > 0)
                    {
                        return GamepadButton.Down;
                    }
                    else
                    {
                        return GamepadButton.Up;
                    }

                }
            }
        }

        /// <summary>
        /// Throttles stick directions to one press per 200 ms, counted from the last stick press.
        /// These presses bypass the repeat timers and raise no release, so holding a stick repeats
        /// only as new position messages arrive. Dead-zone positions do not reset the throttle.
        /// </summary>
        private void OnStickChanged(Point stickPosition, GamepadButtonSource source)
        {
            DateTime currentTick = DateTime.Now;
            if((currentTick - this._lastStickCheckTick).TotalMilliseconds >= REPEAT_INTERVAL)
            {
                GamepadButton button = ConvertStickToDirectionButton(stickPosition);
                if (button != GamepadButton.None)
                {                    
                    OnGamepadButtonStateChanged(button, true, true, source);
                    this._lastStickCheckTick = currentTick;
                }
            }
        }

        /// <summary>
        /// Edge-triggered variant: it raises a press when the direction changes and a release for
        /// the direction left behind. The caller's ref variable keeps the last direction between
        /// calls.
        /// </summary>
        private void OnStickChanged(Point stickPosition, ref GamepadButton previousStickButton )
        {
            GamepadButton button = ConvertStickToDirectionButton(stickPosition);
            
            if( button != previousStickButton )
            {
                if (button != GamepadButton.None)
                {
                    if(previousStickButton != GamepadButton.None )
                    {
                        OnGamepadButtonStateChanged(previousStickButton, false);
                    }

                    OnGamepadButtonStateChanged(button, true);
                }
                else
                {                    
                    OnGamepadButtonStateChanged(previousStickButton, false);
                }

                previousStickButton = button;
            }
        }

        /// <summary>
        /// Only presses without suppressRunningFire drive the timers. A press starts counting
        /// unless counting is already running, and records the button to repeat. Any release stops
        /// both timers, so releasing one button ends repeating even while another is still held.
        /// </summary>
        private void OnGamepadButtonStateChanged(GamepadButton button, bool isPressed, bool suppressRunningFire=false, GamepadButtonSource source=GamepadButtonSource.Origin)
        {  
            if(!suppressRunningFire)
            {
                if (isPressed)
                {
                    if (!_countTimer.IsEnabled)
                    {
                        this._startCountTick = DateTime.Now;
                        this._countTimer.Start();
                    }

                    this._previousGameButton = button;
                }
                else
                {
                    if (_countTimer.IsEnabled)
                    {
                        this._countTimer.Stop();                        
                    }
                    if (_repeatFireTimer.IsEnabled)
                    {
                        this._repeatFireTimer.Stop();                        
                    }
                }
            }        

            if (isPressed)
            {
                OnEventRaised(this.ButtonPressed, button, source);
            }
            else
            {
                OnEventRaised(this.ButtonReleased, button, source);
            }
        }
    }
}
