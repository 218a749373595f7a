/*
 * Holds one particle's mutable state as public fields: position, velocity, life and decay, size
 * and colour.
 */
using Microsoft.Maui.Graphics;

namespace selmeRex.Core.Particle.Controls;
public class Particle
{
    public Point Position;

    public Point Velocity;

    public double StartLife;

    public double Life;

    public double Decay;

    public double StartSize;

    public double Size;

    public Color Color;
}
