public class ovi_cs : dino_cs
{
}
