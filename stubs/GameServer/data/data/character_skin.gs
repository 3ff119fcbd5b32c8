{"character_skin": {"Content": [
{"Id": "1", "RoleName": "ace", "SkinModel": "001", "RequireMaterial": "", "RequireCount": "0", "HideChestBuy": 0}
]}}
