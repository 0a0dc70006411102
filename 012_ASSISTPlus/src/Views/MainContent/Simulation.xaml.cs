using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using ASSIST_Plus.Controls.Simulation;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Simulation.Configurations;
using ASSIST_Plus.Simulation.Enums;
using ASSIST_Plus.Simulation.Instructions;
using ASSIST_Plus.ViewModels.MainContent;

namespace ASSIST_Plus.Views.MainContent
{
    /// <summary>
    /// Interaction logic for Simulation.xaml. The deck is drawn from the front: one
    /// <see cref="FillingControl"/> per well, standing on the well floor over its column, and the
    /// pipette above them. Every instruction the simulation executes is played as an animation;
    /// when it has ended and the view model is still playing, the next one is requested through
    /// <see cref="SimulationViewModel.ContinueCommand"/>. Canvas positions are pixels
    /// (<see cref="Measurements.CalcPixel"/>), heights are measured from the deck floor.
    /// </summary>
    public partial class Simulation : UserControl, IDisposable
    {
        #region Constants

        /// <summary>
        /// Width of the drawn tip in 1/100 mm; the library holds no tip diameter.
        /// </summary>
        private const int TIP_WIDTH = 500;

        /// <summary>
        /// Duration of loading or ejecting a tip.
        /// </summary>
        private static readonly TimeSpan TipChangeDuration = TimeSpan.FromMilliseconds(400);

        #endregion

        #region Fields

        private SimulationViewModel _viewModel;
        private SimulationPipetteControl _pipette;

        /// <summary>
        /// Height of the tip while travelling: the highest clearance height of the labware.
        /// </summary>
        private double _travelHeight;

        /// <summary>
        /// The filling controls by section, column and row, as in
        /// <see cref="AssistConfig.FillingStateInformation"/>.
        /// </summary>
        private readonly Dictionary<Tuple<Section, int, int>, FillingControl> _fillings = new Dictionary<Tuple<Section, int, int>, FillingControl>();

        /// <summary>
        /// The running animation and the filling controls it changes.
        /// </summary>
        private Storyboard _storyboard;
        private List<FillingControl> _animatedFillings = new List<FillingControl>();

        /// <summary>
        /// Counts down the display duration of a message or delay instruction.
        /// </summary>
        private readonly DispatcherTimer _messageTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private IMessageBoxInstruction _message;

        /// <summary>
        /// Counts the played instructions, so the end of an instruction that was replaced in the
        /// meantime is ignored.
        /// </summary>
        private int _playback;

        #endregion

        #region Events

        /// <summary>
        /// Raised when the animation of the current instruction has ended.
        /// </summary>
        public event InstructionCompletedEventHandler InstructionCompleted;

        #endregion

        #region Constructor

        public Simulation()
        {
            InitializeComponent();
            DataContextChanged += Simulation_DataContextChanged;
            InstructionCompleted += Simulation_InstructionCompleted;
            _messageTimer.Tick += MessageTimer_Tick;
        }

        #endregion

        #region Event Handling

        private void Simulation_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel?.ControlLoaded.Execute(null);
        }

        private void Simulation_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_viewModel != null)
                _viewModel.PropertyChanged -= ViewModel_PropertyChanged;

            _viewModel = DataContext as SimulationViewModel;

            if (_viewModel != null)
                _viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(SimulationViewModel.Simulation):
                    BuildDeck(_viewModel.Simulation == null ? null : _viewModel.Configuration);
                    ShowStepStart(_viewModel.Simulation?.CurrentStep);
                    break;
                case nameof(SimulationViewModel.SelectedStep):
                    SubStepList.ItemsSource = _viewModel.Simulation?.Instructions?.FirstOrDefault(c => c.Step == _viewModel.SelectedStep);
                    break;
                case nameof(SimulationViewModel.CurrentInstruction):
                    Play(_viewModel.CurrentInstruction);
                    break;
                case nameof(SimulationViewModel.IsPlaying):
                    // Pause keeps the running animation where it is; the next Play of the view
                    // model only sets IsPlaying again, so the animation goes on from there.
                    if (_viewModel.IsPlaying)
                        Resume();
                    else
                        Pause();
                    break;
                case nameof(SimulationViewModel.ShowSubStepList):
                    DetailsButton.Content = _viewModel.ShowSubStepList == Visibility.Visible
                        ? Properties.Resources.Simulation_HideDetails
                        : Properties.Resources.Simulation_ShowDetails;
                    break;
            }
        }

        /// <summary>
        /// After the last instruction the end is shown; while playing the next instruction follows.
        /// </summary>
        private void Simulation_InstructionCompleted(object sender, EventArgs e)
        {
            if (_viewModel?.Simulation?.IsCompleted == true)
                ShowMessage(Properties.Resources.SimulationInstruction_End, null, null, null);

            if (_viewModel?.ContinueCommand.CanExecute(null) == true)
                _viewModel.ContinueCommand.Execute(null);
        }

        private void MessageTimer_Tick(object sender, EventArgs e)
        {
            if (_message == null)
                return;

            _message.RemainingDuration--;
            RemainingText.Text = $"{_message.RemainingDuration} s";
            if (_message.RemainingDuration <= 0)
            {
                _messageTimer.Stop();
                _message = null;
                MessagePanel.Visibility = Visibility.Collapsed;
                Complete(_playback);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Draws the labware of the configuration, a filling control for every well and the
        /// pipette at the travel height. Without a configuration the deck stays empty.
        /// </summary>
        private void BuildDeck(AssistConfig config)
        {
            StopAnimation();
            DeckCanvas.Children.Clear();
            _fillings.Clear();
            _pipette = null;
            if (config?.Deck == null)
                return;

            List<Section> sections = config.Deck.Sections.Where(s => s.Content != null).ToList();
            _travelHeight = Measurements.CalcPixel(sections.Select(s => s.Content.Measurements.GetClearHeight(config.GlobalParameters, s)).DefaultIfEmpty(0).Max());

            foreach (Section section in sections)
            {
                var outline = new Rectangle
                {
                    Width = Measurements.CalcPixel(section.Length),
                    Height = Measurements.CalcPixel(section.Content.Measurements.HeightMM),
                    Stroke = TryFindResource("DarkGreyBrush") as Brush
                };
                Canvas.SetLeft(outline, Measurements.CalcPixel(section.Location_X));
                Canvas.SetBottom(outline, Measurements.CalcPixel(section.Depth));
                DeckCanvas.Children.Add(outline);

                if (config.FillingStateInformation == null || !config.FillingStateInformation.TryGetValue(section, out Well[,] wells))
                    continue;

                for (int column = 0; column < wells.GetLength(0); column++)
                {
                    for (int row = 0; row < wells.GetLength(1); row++)
                    {
                        if (wells[column, row] == null)
                            continue;

                        // The wells of a column stand behind each other, so they share one place.
                        var filling = new FillingControl(wells[column, row]);
                        Canvas.SetLeft(filling, Measurements.CalcPixel(section.Location_X + section.GetWellGroupOffset(column) - filling.FillingWidth / 2.0));
                        Canvas.SetBottom(filling, Measurements.CalcPixel(GetFloorHeight(section)));
                        DeckCanvas.Children.Add(filling);
                        _fillings[Tuple.Create(section, column, row)] = filling;
                    }
                }
            }

            _pipette = new SimulationPipetteControl
            {
                Pipette = config.Pipette,
                Tip = config.Tip,
                Width = Measurements.CalcPixel(TIP_WIDTH),
                Height = Measurements.CalcPixel(config.Tip?.LengthMM ?? 0)
            };
            Canvas.SetLeft(_pipette, 0);
            Canvas.SetBottom(_pipette, _travelHeight);
            DeckCanvas.Children.Add(_pipette);

            DeckCanvas.Width = Math.Max(Measurements.CalcPixel(config.Deck.Length), sections.Select(s => Measurements.CalcPixel(s.Location_X + s.Length)).DefaultIfEmpty(0).Max());
            DeckCanvas.Height = _travelHeight + _pipette.Height;
        }

        /// <summary>
        /// Shows the deck as it is before the step: every well holds the volume its filling state
        /// gives at the start of the step, the pipette is at the travel height with the tip the
        /// earlier steps leave on it.
        /// </summary>
        private void ShowStepStart(Step step)
        {
            foreach (FillingControl filling in _fillings.Values)
            {
                var state = step == null ? null : filling.Well.FillingStateList?[step.ID];
                filling.Well.FillingVolume = state?.StartVolume ?? 0;
                filling.FillingVolume = filling.Well.FillingVolume;
            }

            if (_pipette == null)
                return;

            Canvas.SetBottom(_pipette, _travelHeight);
            _pipette.TipVolume = _viewModel?.TipVolume ?? 0;
            // The tip is on when the last tip instruction of the earlier steps loaded one.
            IInstruction lastTipChange = _viewModel?.Simulation?.Instructions
                .TakeWhile(c => c.Step != step)
                .SelectMany(c => c)
                .LastOrDefault(i => i is LoadTipInstruction || i is EjectTipInstruction);
            _pipette.TipOpacity = lastTipChange is LoadTipInstruction ? 1 : 0;
        }

        /// <summary>
        /// Plays an instruction: moves go to the travel height over the well, aspirate, dispense
        /// and mix exchange liquid between the wells and the tip, a tip touch touches the well,
        /// manual fillings fill the wells, messages and delays are shown for their display
        /// duration. The first instruction of a step shows the deck as it is before the step.
        /// </summary>
        private void Play(IInstruction instruction)
        {
            StopAnimation();
            int playback = ++_playback;
            SubStepList.SelectedItem = instruction;
            if (instruction == null)
                return;

            if (instruction is IMessageBoxInstruction messageBox)
            {
                var message = instruction as MessageInstruction;
                messageBox.RemainingDuration = (int)messageBox.DisplayDuration.TotalSeconds;
                _message = messageBox;
                ShowMessage(message?.Caption ?? instruction.InstructionType.ToString(), messageBox.Message,
                            string.Join(Environment.NewLine, new[] { message?.Description, message?.Url }.Where(t => !string.IsNullOrWhiteSpace(t))),
                            $"{messageBox.RemainingDuration} s");
                _messageTimer.Start();
                return;
            }

            Storyboard storyboard = null;
            if (_pipette != null)
            {
                switch (instruction)
                {
                    case NoOperationInstruction _:
                        ShowStepStart(_viewModel?.Simulation?.CurrentStep);
                        break;
                    case MoveToInstruction move:
                        Point start = GetPipettePosition();
                        var end = new Point(move.Position?.Section == null ? start.X : GetColumnX(move.Position), _travelHeight);
                        storyboard = new PipetteMovement(start, end, _travelHeight).CreateAnimation(_pipette);
                        break;
                    case AspirateInstruction aspirate:
                        storyboard = CreateFluidExchange(aspirate.Position, aspirate.Channels, aspirate.Leveling, -aspirate.Volume, aspirate.ReturnToTravelHeight)
                            .CreateAnimation(_pipette, _animatedFillings, aspirate.Volume);
                        _animatedFillings.ForEach(f => f.Well.FillingVolume -= aspirate.Volume);
                        break;
                    case DispenseInstruction dispense:
                        storyboard = CreateFluidExchange(dispense.Position, dispense.Channels, dispense.Leveling, dispense.Volume, dispense.ReturnToTravelHeight)
                            .CreateAnimation(_pipette, _animatedFillings, -dispense.Volume);
                        _animatedFillings.ForEach(f => f.Well.FillingVolume += dispense.Volume);
                        break;
                    case MixInstruction mix:
                        // A mix cycle takes the volume from the wells into the tip and gives it back.
                        storyboard = CreateFluidExchange(mix.Position, mix.Channels, mix.Leveling, mix.MixConfiguration.Volume, mix.ReturnToTravelHeight)
                            .CreateMixAnimation(_pipette, _animatedFillings, mix.MixConfiguration, -mix.MixConfiguration.Volume);
                        break;
                    case TipTouchInstruction tipTouch:
                        storyboard = CreateTipTouchMovement(tipTouch.TipTouch).CreateAnimation(_pipette);
                        break;
                    case ManualFillingInstruction manualFilling:
                        storyboard = CreateManualFilling(manualFilling);
                        break;
                    case LoadTipInstruction _:
                        storyboard = CreateTipChange(1, _pipette.TipVolume);
                        break;
                    case EjectTipInstruction _:
                        storyboard = CreateTipChange(0, 0);
                        break;
                }
            }

            if (storyboard == null)
            {
                // Ended at once, but only after the view model has finished executing it.
                Dispatcher.BeginInvoke(new Action(() => Complete(playback)), DispatcherPriority.Background);
                return;
            }

            _storyboard = storyboard;
            storyboard.Completed += (s, e) => Complete(playback);
            storyboard.Begin(this, true);
        }

        /// <summary>
        /// The tip goes down to the start height in the wells of the position and, while the
        /// liquid flows, to the end height; then back to the travel height unless another
        /// operation follows at the same place. Without leveling heights the tip stays at the
        /// surface of the liquid less the immersion depth, not below the well floor.
        /// </summary>
        private FluidExchange CreateFluidExchange(PipettePosition position, ChannelConfiguration channels, LevelingConfiguration leveling, int singleWellVolumeChange, bool returnToTravelHeight)
        {
            _animatedFillings = GetFillings(position, channels);
            Point current = GetPipettePosition();

            double startHeight, endHeight;
            if (leveling != null && !leveling.IsAutoLevelingEnabled)
            {
                startHeight = Measurements.CalcPixel(leveling.StartHeight.Value);
                endHeight = Measurements.CalcPixel(leveling.EndHeight.Value);
            }
            else
            {
                int floor = position?.Section?.Content == null ? 0 : GetFloorHeight(position.Section);
                int liquid = _animatedFillings.FirstOrDefault()?.FillingHeight ?? 0;
                startHeight = endHeight = Measurements.CalcPixel(Math.Max(floor, floor + liquid - (leveling?.ImmersionDepth ?? 0)));
            }

            var endPosition = Tuple.Create(current.X, endHeight);
            // The same tuple as the end position means no return move.
            var returnPosition = returnToTravelHeight ? Tuple.Create(current.X, _travelHeight) : endPosition;
            return new FluidExchange(Tuple.Create(current.X, current.Y), Tuple.Create(current.X, startHeight), endPosition, returnPosition, singleWellVolumeChange);
        }

        /// <summary>
        /// A liquid tip touch dips the tip at the touch height; a side touch also moves it the
        /// touch distance to the side and back. Then the tip goes up to the travel height.
        /// </summary>
        private TipTouchMovement CreateTipTouchMovement(TipTouchConfiguration tipTouch)
        {
            Point current = GetPipettePosition();
            double height = Measurements.CalcPixel(tipTouch.Height);
            var positions = new List<Tuple<double, double>> { Tuple.Create(current.X, height) };
            if (tipTouch.Type == TipTouchType.Side)
            {
                positions.Add(Tuple.Create(current.X + Measurements.CalcPixel(tipTouch.Distance), height));
                positions.Add(Tuple.Create(current.X, height));
            }

            return new TipTouchMovement(Tuple.Create(current.X, current.Y), Tuple.Create(current.X, _travelHeight), positions);
        }

        /// <summary>
        /// A manual filling sets the volume of its wells; the filling controls follow.
        /// </summary>
        private Storyboard CreateManualFilling(ManualFillingInstruction manualFilling)
        {
            var fillings = new List<Tuple<FillingControl, int, int>>();
            int count = Math.Min(manualFilling.PositionList?.Count ?? 0, Math.Min(manualFilling.ChannelConfigList?.Count ?? 0, manualFilling.VolumeList?.Count ?? 0));
            for (int i = 0; i < count; i++)
            {
                foreach (FillingControl filling in GetFillings(manualFilling.PositionList[i], manualFilling.ChannelConfigList[i]))
                {
                    filling.Well.FillingVolume = manualFilling.VolumeList[i];
                    fillings.Add(Tuple.Create(filling, manualFilling.VolumeList[i], 1));
                }
            }

            _animatedFillings = fillings.Select(f => f.Item1).ToList();
            return new FluidExchange().CreateManualFillingAnimation(this, fillings);
        }

        /// <summary>
        /// Shows or hides the tip; an ejected tip takes its content with it.
        /// </summary>
        private Storyboard CreateTipChange(double tipOpacity, int tipVolume)
        {
            var opacityAnimation = new DoubleAnimation { To = tipOpacity, Duration = TipChangeDuration };
            Storyboard.SetTarget(opacityAnimation, _pipette);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(SimulationPipetteControl.TipOpacityProperty));

            var volumeAnimation = new Int32Animation { To = tipVolume, Duration = TipChangeDuration };
            Storyboard.SetTarget(volumeAnimation, _pipette);
            Storyboard.SetTargetProperty(volumeAnimation, new PropertyPath(SimulationPipetteControl.TipVolumeProperty));

            return new Storyboard { Children = { opacityAnimation, volumeAnimation } };
        }

        /// <summary>
        /// The filling controls of the wells the channels reach from the wells of the position:
        /// the channels lie along the rows, StepWidth rows apart.
        /// </summary>
        private List<FillingControl> GetFillings(PipettePosition position, ChannelConfiguration channels)
        {
            var result = new List<FillingControl>();
            if (position?.Section == null || position.Wells == null)
                return result;

            ChannelConfiguration channel = channels ?? ChannelConfiguration.Default;
            foreach (Tuple<int, int> well in position.Wells)
            {
                for (int row = well.Item2; row <= well.Item2 + (channel.ChannelCount - 1) * channel.StepWidth; row += channel.StepWidth)
                {
                    if (_fillings.TryGetValue(Tuple.Create(position.Section, well.Item1, row), out FillingControl filling))
                        result.Add(filling);
                }
            }
            return result;
        }

        /// <summary>
        /// Height of the well floor above the deck floor in 1/100 mm.
        /// </summary>
        private static int GetFloorHeight(Section section)
        {
            return section.GetActualHeight() - section.Content.Wells.Depth;
        }

        /// <summary>
        /// Horizontal canvas position of the first column of the position.
        /// </summary>
        private static double GetColumnX(PipettePosition position)
        {
            return Measurements.CalcPixel(position.Section.Location_X + position.Section.GetWellGroupOffset(Math.Max(0, position.Column)));
        }

        /// <summary>
        /// Position of the tip's end: the middle of the pipette and its bottom.
        /// </summary>
        private Point GetPipettePosition()
        {
            return new Point(Canvas.GetLeft(_pipette) + _pipette.ActualWidth / 2, Canvas.GetBottom(_pipette));
        }

        private void ShowMessage(string caption, string message, string description, string remaining)
        {
            MessageCaption.Text = caption;
            MessageText.Text = message;
            MessageDescription.Text = description;
            RemainingText.Text = remaining;
            MessagePanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Ends the current instruction unless another one has been started since.
        /// </summary>
        private void Complete(int playback)
        {
            if (playback != _playback)
                return;

            HoldAnimatedValues();
            InstructionCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void Pause()
        {
            _storyboard?.Pause(this);
            _messageTimer.Stop();
        }

        private void Resume()
        {
            _storyboard?.Resume(this);
            if (_message != null)
                _messageTimer.Start();
        }

        /// <summary>
        /// Stops the running animation where it is and hides a shown message.
        /// </summary>
        private void StopAnimation()
        {
            _messageTimer.Stop();
            _message = null;
            MessagePanel.Visibility = Visibility.Collapsed;
            HoldAnimatedValues();
        }

        /// <summary>
        /// Takes the values the animation has reached over as the controls' own values and removes
        /// the animation, so the next animation and <see cref="ShowStepStart"/> start from them.
        /// </summary>
        private void HoldAnimatedValues()
        {
            if (_storyboard == null)
                return;

            double left = Canvas.GetLeft(_pipette);
            double bottom = Canvas.GetBottom(_pipette);
            int tipVolume = _pipette.TipVolume;
            double tipOpacity = _pipette.TipOpacity;
            List<Tuple<FillingControl, int>> volumes = _animatedFillings.Select(f => Tuple.Create(f, f.FillingVolume)).ToList();

            _storyboard.Remove(this);
            _storyboard = null;

            Canvas.SetLeft(_pipette, left);
            Canvas.SetBottom(_pipette, bottom);
            _pipette.TipVolume = tipVolume;
            _pipette.TipOpacity = tipOpacity;
            volumes.ForEach(v => v.Item1.FillingVolume = v.Item2);
        }

        /// <summary>
        /// Stops the playback and releases the drawn deck.
        /// </summary>
        public void Dispose()
        {
            StopAnimation();
            _messageTimer.Tick -= MessageTimer_Tick;
            if (_viewModel != null)
                _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            _viewModel = null;
            DeckCanvas.Children.Clear();
            _fillings.Clear();
            _animatedFillings.Clear();
            _pipette = null;
        }

        #endregion
    }
}
