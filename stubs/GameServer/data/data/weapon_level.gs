{"weapon_level": {"Content": [
{"Id": "0", "Levels": [{"level": 1, "exp": 0}, {"level": 2, "exp": 100}, {"level": 3, "exp": 300}]}
]}}
