// Stand-in for the NGUI user-interface plug-in's sprite widget drawn from a Unity 2D sprite.
public class UI2DSprite : UIWidget { }
