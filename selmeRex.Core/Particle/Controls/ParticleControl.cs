using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Maui.Dispatching;

namespace selmeRex.Core.Particle.Controls;
/// <summary>
/// Элемент, рисующий падающие частицы (например, снег). Пока <see cref="IsRunning"/> равно true,
/// таймер создаёт новые частицы, двигает их вниз, удаляет погибшие и перерисовывает элемент.
/// </summary>
public class ParticleControl : GraphicsView, IDrawable
{
    /// <summary>
    /// Интервал таймера.
    /// </summary>
    private static readonly TimeSpan TimerInterval = TimeSpan.FromMilliseconds(30);

    private readonly List<Particle> _particles = new();
    private IDispatcherTimer _timer;

    /// <summary>
    /// Дробная часть частиц, которые ещё не созданы (частицы появляются постепенно).
    /// </summary>
    private double _pendingParticles;

    #region Bindable properties
    public static readonly BindableProperty MaxParticleCountProperty = BindableProperty.Create(
        nameof(MaxParticleCount), typeof(int), typeof(ParticleControl), 100);

    public static readonly BindableProperty SpeedProperty = BindableProperty.Create(
        nameof(Speed), typeof(double), typeof(ParticleControl), 35d);

    public static readonly BindableProperty LifeProperty = BindableProperty.Create(
        nameof(Life), typeof(double), typeof(ParticleControl), 50d);

    public static readonly BindableProperty LifeVarianceProperty = BindableProperty.Create(
        nameof(LifeVariance), typeof(double), typeof(ParticleControl), 0d);

    public static readonly BindableProperty ColorProperty = BindableProperty.Create(
        nameof(Color), typeof(Color), typeof(ParticleControl), Colors.White);

    public static readonly BindableProperty IsRunningProperty = BindableProperty.Create(
        nameof(IsRunning), typeof(bool), typeof(ParticleControl), false,
        propertyChanged: (bindable, oldValue, newValue) => ((ParticleControl)bindable).UpdateTimer());

    public static readonly BindableProperty OnNewParticleCommandProperty = BindableProperty.Create(
        nameof(OnNewParticleCommand), typeof(ICommand), typeof(ParticleControl));

    public static readonly BindableProperty DrawOutlineProperty = BindableProperty.Create(
        nameof(DrawOutline), typeof(bool), typeof(ParticleControl), false,
        propertyChanged: (bindable, oldValue, newValue) => ((ParticleControl)bindable).Invalidate());
    #endregion

    #region Properties
    /// <summary>
    /// Наибольшее число частиц одновременно.
    /// </summary>
    public int MaxParticleCount
    {
        get => (int)GetValue(MaxParticleCountProperty);
        set => SetValue(MaxParticleCountProperty, value);
    }

    /// <summary>
    /// Скорость падения частиц (точек в секунду).
    /// </summary>
    public double Speed
    {
        get => (double)GetValue(SpeedProperty);
        set => SetValue(SpeedProperty, value);
    }

    /// <summary>
    /// Время жизни частицы в секундах.
    /// </summary>
    public double Life
    {
        get => (double)GetValue(LifeProperty);
        set => SetValue(LifeProperty, value);
    }

    /// <summary>
    /// Разброс времени жизни частицы (± секунд).
    /// </summary>
    public double LifeVariance
    {
        get => (double)GetValue(LifeVarianceProperty);
        set => SetValue(LifeVarianceProperty, value);
    }

    /// <summary>
    /// Цвет новых частиц.
    /// </summary>
    public Color Color
    {
        get => (Color)GetValue(ColorProperty);
        set => SetValue(ColorProperty, value);
    }

    /// <summary>
    /// Запущено ли движение частиц. При остановке все частицы удаляются.
    /// </summary>
    public bool IsRunning
    {
        get => (bool)GetValue(IsRunningProperty);
        set => SetValue(IsRunningProperty, value);
    }

    /// <summary>
    /// Команда, которая выполняется для каждой новой частицы (параметр — <see cref="Particle"/>);
    /// в ней можно задать начальное положение, скорость и цвет частицы.
    /// </summary>
    public ICommand OnNewParticleCommand
    {
        get => (ICommand)GetValue(OnNewParticleCommandProperty);
        set => SetValue(OnNewParticleCommandProperty, value);
    }

    /// <summary>
    /// Рисовать ли контур вокруг каждой частицы.
    /// </summary>
    public bool DrawOutline
    {
        get => (bool)GetValue(DrawOutlineProperty);
        set => SetValue(DrawOutlineProperty, value);
    }

    /// <summary>
    /// Частицы, которые сейчас на экране.
    /// </summary>
    public ReadOnlyCollection<Particle> Particles { get; }
    #endregion

    #region Constructor
    /// <summary>
    /// Создаёт элемент частиц. Элемент не перехватывает нажатия, чтобы не закрывать собой
    /// элементы под ним.
    /// </summary>
    public ParticleControl()
    {
        Particles = _particles.AsReadOnly();
        Drawable = this;
        InputTransparent = true;
    }
    #endregion

    #region Methods
    /// <summary>
    /// Рисует частицы кругами.
    /// </summary>
    /// <param name="canvas"> холст </param>
    /// <param name="dirtyRect"> перерисовываемая область </param>
    public void Draw(ICanvas canvas, RectF dirtyRect)
    {
        foreach (var particle in _particles)
        {
            var radius = (float)(particle.Size / 2);
            var x = (float)particle.Position.X;
            var y = (float)particle.Position.Y;

            canvas.FillColor = particle.Color;
            canvas.FillCircle(x, y, radius);

            if (DrawOutline)
            {
                canvas.StrokeColor = Colors.Black;
                canvas.StrokeSize = 1;
                canvas.DrawCircle(x, y, radius);
            }
        }
    }

    /// <inheritdoc/>
    protected override void OnParentSet()
    {
        base.OnParentSet();

        UpdateTimer();
    }

    /// <summary>
    /// Запускает таймер, если <see cref="IsRunning"/> равно true, иначе останавливает его
    /// и удаляет частицы.
    /// </summary>
    private void UpdateTimer()
    {
        if (IsRunning)
        {
            _timer ??= CreateTimer();
            _timer?.Start();
        }
        else
        {
            _timer?.Stop();
            _pendingParticles = 0;

            if (_particles.Count > 0)
            {
                _particles.Clear();
                Invalidate();
            }
        }
    }

    /// <summary>
    /// Создаёт таймер на диспетчере элемента. Если диспетчера ещё нет, возвращает null:
    /// таймер будет создан, когда элемент добавят на страницу.
    /// </summary>
    private IDispatcherTimer CreateTimer()
    {
        IDispatcher dispatcher;
        try
        {
            dispatcher = Dispatcher;
        }
        catch (InvalidOperationException)
        {
            return null;
        }

        var timer = dispatcher?.CreateTimer();
        if (timer != null)
        {
            timer.Interval = TimerInterval;
            timer.IsRepeating = true;
            timer.Tick += TimerTick;
        }
        return timer;
    }

    private void TimerTick(object sender, EventArgs e)
    {
        if (!IsRunning)
        {
            _timer?.Stop();
            return;
        }

        Update(TimerInterval.TotalSeconds);
        Invalidate();
    }

    /// <summary>
    /// Один шаг: создаёт новые частицы, двигает их и удаляет погибшие.
    /// </summary>
    /// <param name="seconds"> прошедшее время в секундах </param>
    private void Update(double seconds)
    {
        // Частицы появляются равномерно: за время жизни создаётся MaxParticleCount штук.
        _pendingParticles += MaxParticleCount / Math.Max(Life, 1) * seconds;
        while (_pendingParticles >= 1 && _particles.Count < MaxParticleCount)
        {
            _pendingParticles--;
            _particles.Add(CreateParticle());
        }
        if (_particles.Count >= MaxParticleCount)
        {
            _pendingParticles = 0;
        }

        for (int i = _particles.Count - 1; i >= 0; i--)
        {
            var particle = _particles[i];

            particle.Position.X += particle.Velocity.X * seconds;
            particle.Position.Y += particle.Velocity.Y * seconds;
            particle.Life -= particle.Decay * seconds;

            var isOutside = Height > 0 && particle.Position.Y - particle.Size > Height;
            if (particle.Life <= 0 || isOutside)
            {
                _particles.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Создаёт новую частицу и передаёт её в <see cref="OnNewParticleCommand"/>.
    /// </summary>
    private Particle CreateParticle()
    {
        var life = Math.Max(RandomData.GetDouble(Life - LifeVariance, Life + LifeVariance), 0.1);
        var size = RandomData.GetDouble(3, 8);

        var particle = new Particle
        {
            Position = new Point(RandomData.GetDouble(Math.Max(Width, 0)), 0),
            Velocity = new Point(Speed * RandomData.GetDouble(-0.2, 0.2), Speed * RandomData.GetDouble(0.5, 1.5)),
            StartLife = life,
            Life = life,
            Decay = 1,
            StartSize = size,
            Size = size,
            Color = Color ?? Colors.White
        };

        var command = OnNewParticleCommand;
        if (command != null && command.CanExecute(particle))
        {
            command.Execute(particle);
        }

        return particle;
    }
    #endregion
}
