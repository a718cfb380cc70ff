/// <summary>
/// Messages OptionsStore shows when the config file cannot be read.
/// </summary>
public static class Shortcuts
{
	public const string configure_parse_error = "配置文件格式错误，无法读取配置信息";

	public const string configure_status_error = "配置文件中 status 的值无效，应为 0 到 3 的数字";

	public const string configure_effect_error = "配置文件中 effect 的值无效，应为 0 到 7 的数字";

	public const string configure_location_error = "配置文件中 Location 不能为空";

	public const string error_title = "配置文件错误";
}
