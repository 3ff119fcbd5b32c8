{"character_skin": {"Content": [
{"Id": "1", "RoleName": "ace", "SkinModel": "001", "RequireMaterial": "60002", "RequireCount": "5", "HideChestBuy": 0},
{"Id": "2", "RoleName": "ace", "SkinModel": "002", "RequireMaterial": "60002", "RequireCount": "5", "HideChestBuy": 0},
{"Id": "3", "RoleName": "kite", "SkinModel": "001", "RequireMaterial": "60002", "RequireCount": "5", "HideChestBuy": 0}
]}}
